/*
 * Opens the main window with a new MainViewModel as its data-binding context.
 */
using System.Windows;
using WpfEngineeringSketch.ViewModels;

namespace WpfEngineeringSketch;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        DataContext = new MainViewModel();
    }
}
