using System.Windows;

namespace WpfEngineeringSketch;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
