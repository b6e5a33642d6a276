/*
 * Holds the scene's object list, the single and multi selection, the chosen block type and the
 * active 3D tool, and exposes commands that change them. Each tool command replaces CurrentTool
 * with a new tool instance, and the setter deactivates the old tool before activating the new one.
 * The constructor registers the commands, starts with the select tool and fills the scene with one
 * cube and four grid lines. Adding a block selects it, deleting removes the selected object from
 * both collections, and the wall command places a wall at each selected grid line.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using WpfEngineeringSketch.Commands;
using WpfEngineeringSketch.Models.Scene;
using WpfEngineeringSketch.Tools3D;

namespace WpfEngineeringSketch.ViewModels;

public class MainViewModel : ViewModelBase
{
    private BlockType _selectedBlockType;
    public BlockType SelectedBlockType
    {
        get => _selectedBlockType;
        set => SetProperty(ref _selectedBlockType, value);
    }

    private SceneObject? _selectedObject;
    public ObservableCollection<SceneObject> Objects { get; } = new();

    /// <summary>
    /// Multi-selection read by AddWallOnGrid; it is kept apart from SelectedObject, and AddBlock
    /// does not add to it.
    /// </summary>
    public ObservableCollection<SceneObject> SelectedObjects { get; } = new();
    public SceneObject? SelectedObject
    {
        get => _selectedObject;
        set => SetProperty(ref _selectedObject, value);
    }

    /// <summary>
    /// Starts null until the constructor sets it; the null-conditional calls below skip Deactivate
    /// on that first assignment.
    /// </summary>
    private I3DTool _currentTool = null!;
    public I3DTool CurrentTool
    {
        get => _currentTool;
        set
        {
            // The comparison is by reference, so choosing the same tool again still swaps in a
            // fresh instance, deactivating the old one and dropping any state it held.
            if (_currentTool != value)
            {
                _currentTool?.Deactivate(this);
                _currentTool = value;
                _currentTool?.Activate(this);
                OnPropertyChanged();
            }
        }
    }

    public ICommand AddBlockCommand { get; }
    public ICommand DeleteBlockCommand { get; }
    public ICommand SelectToolCommand { get; }
    public ICommand PlaceToolCommand { get; }
    public ICommand MoveToolCommand { get; }

    public ICommand AddWallOnGridCommand { get; }

    public MainViewModel()
    {
        AddBlockCommand = new RelayCommand(_ => AddBlock());
        DeleteBlockCommand = new RelayCommand(_ => DeleteBlock());
        AddWallOnGridCommand = new RelayCommand(_ => AddWallOnGrid());
        SelectToolCommand = new RelayCommand(_ => CurrentTool = new SelectTool3D());
        PlaceToolCommand = new RelayCommand(_ => CurrentTool = new PlaceTool3D());
        MoveToolCommand = new RelayCommand(_ => CurrentTool = new MoveTool3D());

        // Set through the property so the first tool's Activate runs.
        CurrentTool = new SelectTool3D();
        
        // Add initial items
        Objects.Add(new SceneObject { Type = BlockType.Cube, Position = new System.Windows.Media.Media3D.Point3D(0, 0.5, 0) });

        // --- LOAD GRID ---

        // 1. VERTICAL PLANE
        Objects.Add(new SceneObject
        {
            Type = BlockType.GridLine,
            Position = new System.Windows.Media.Media3D.Point3D(0, 0, 5),
            Rotation = new System.Windows.Media.Media3D.Vector3D(0, 0, 90),
            Scale = new System.Windows.Media.Media3D.Vector3D(1, 1, 1)
        });
        Objects.Add(new SceneObject
        {
            Type = BlockType.GridLine,
            Position = new System.Windows.Media.Media3D.Point3D(5, 0,0),
            Rotation = new System.Windows.Media.Media3D.Vector3D(90, 0, 0),
            Scale = new System.Windows.Media.Media3D.Vector3D(1, 1, 1)
        });
        // 2. FLOOR (Starts at 0, 0, 0)
        Objects.Add(new SceneObject
        {
            Type = BlockType.GridLine,
            Position = new System.Windows.Media.Media3D.Point3D(0, 0, 0),
            Rotation = new System.Windows.Media.Media3D.Vector3D(0, 0, 90)
        });

        // 3. VERTICAL PLANE
        Objects.Add(new SceneObject
        {
            Type = BlockType.GridLine,
            Position = new System.Windows.Media.Media3D.Point3D(0, 0, 0),
            Rotation = new System.Windows.Media.Media3D.Vector3D(90, 0, 0)
        });
    }
    private void AddWallOnGrid()
    {
        // Loops over a copy, so a change to the selection collection while walls are added cannot
        // disturb the loop.
        var gridLines = SelectedObjects.ToList();

        foreach (var grid in gridLines)
        {
            if (grid.Type == BlockType.GridLine)
            {
                // Only Position is taken from the grid line; every other property keeps whatever
                // SceneObject sets by default.
                var wall = new SceneObject
                {
                    Type = BlockType.CMUWall,
                    Position = grid.Position,
     
                };

                Objects.Add(wall);
            }
        }
    }
    private void AddBlock()
    {
        var obj = new SceneObject
        {
            Type = SelectedBlockType,
            Position = new System.Windows.Media.Media3D.Point3D(0, 2, 0)
        };
        Objects.Add(obj);
        // Only SelectedObject is updated; SelectedObjects is left as it was.
        SelectedObject = obj;
    }

    private void DeleteBlock()
    {
        // With nothing selected, the command does nothing.
        if (SelectedObject != null)
        {
            Objects.Remove(SelectedObject);
            SelectedObjects.Remove(SelectedObject); // A deleted object must not stay in the multi-selection.
            SelectedObject = null;
        }
    }
}
