/*
 * Keeps a HelixViewport3D in step with an observable collection of SceneObjects through attached
 * properties, and forwards the viewport's mouse events to the view model's current tool. Setting
 * Objects builds one visual per object and follows later collection changes, and each visual's
 * transform is rebuilt from the object's scale, rotation and position whenever the object raises
 * PropertyChanged. Setting SelectedObject puts a CombinedManipulator on the selected object's
 * visual and copies dragged translations back into the object's Position. The object-visual maps
 * and the manipulator are static, so every viewport using these properties shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using WpfEngineeringSketch.Models.Scene;
using WpfEngineeringSketch.Tools3D;
using WpfEngineeringSketch.ViewModels;

namespace WpfEngineeringSketch.Rendering
{
    /// <summary>
    /// Helpers for HelixToolkit 3D scene binding and mouse interception.
    /// </summary>
    public static class SceneBinder
    {
        /// <summary>
        /// Object-to-visual and visual-to-object lookups, written together in AddVisual and cleared
        /// together by RemoveVisual, a Reset and a collection swap.
        /// </summary>
        private static readonly Dictionary<SceneObject, Visual3D> _objectMap = new();
        private static readonly Dictionary<Visual3D, SceneObject> _visualMap = new();
        /// <summary>
        /// Each viewport's CollectionChanged handler is a lambda capturing that viewport, so it is
        /// stored here; without the reference it could not be detached when Objects is replaced.
        /// </summary>
        private static readonly Dictionary<HelixViewport3D, System.Collections.Specialized.NotifyCollectionChangedEventHandler> _collectionHandlers = new();
        /// <summary>
        /// At most one manipulator exists at a time; its target is remembered so that removing that
        /// object's visual also removes the manipulator.
        /// </summary>
        private static CombinedManipulator? _currentManipulator;
        private static Visual3D? _currentManipulatorTarget;
        /// <summary>
        /// The selected visual and the handler that writes a handle drag of it back to its object;
        /// hooked until the selection changes.
        /// </summary>
        private static (Visual3D Visual, EventHandler Handler)? _dragWriteBack;
        /// <summary>
        /// Reports changes of Transform on a ModelVisual3D; OnSelectedObjectChanged uses it to hear
        /// manipulator drags.
        /// </summary>
        private static readonly System.ComponentModel.DependencyPropertyDescriptor _transformDescriptor =
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Visual3D.TransformProperty, typeof(ModelVisual3D));
        
        /// <summary>
        /// Resolves a visual, such as a hit-test result, to its SceneObject: a direct map hit
        /// first, else the nearest mapped ancestor, or null when there is none.
        /// </summary>
        public static SceneObject? GetSceneObjectFromVisual(Visual3D visual)
        {
            if (_visualMap.TryGetValue(visual, out var obj))
                return obj;
            
            // check parent visuals
            var current = visual as System.Windows.DependencyObject;
            // The walk climbs VisualTreeHelper parents, so a child visual nested inside a mapped
            // visual still resolves to that visual's object.
            while (current != null)
            {
                if (current is Visual3D v3d && _visualMap.TryGetValue(v3d, out obj))
                    return obj;
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that returns the element itself if it is a Viewport3D, else the first
        /// Viewport3D among its descendants in child order, or null.
        /// </summary>
        public static Viewport3D? GetViewport3D(DependencyObject visual)
        {
            if (visual is Viewport3D vp) return vp;
            for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(visual, i);
                var res = GetViewport3D(child);
                if (res != null) return res;
            }
            return null;
        }

        public static MainViewModel? GetViewModel(DependencyObject obj) => (MainViewModel?)obj.GetValue(ViewModelProperty);

        public static void SetViewModel(DependencyObject obj, MainViewModel? value) => obj.SetValue(ViewModelProperty, value);

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.RegisterAttached("ViewModel", typeof(MainViewModel), typeof(SceneBinder), new PropertyMetadata(null, OnViewModelChanged));

        /// <summary>
        /// Only a HelixViewport3D gets mouse hooks. Detaching for the old view model before
        /// attaching for the new one keeps a single subscription per event when the view model is
        /// swapped.
        /// </summary>
        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HelixViewport3D viewport)
            {
                if (e.OldValue is MainViewModel)
                {
                    viewport.MouseDown -= OnMouseDown;
                    viewport.MouseMove -= OnMouseMove;
                    viewport.MouseUp -= OnMouseUp;
                }
                if (e.NewValue is MainViewModel)
                {
                    viewport.MouseDown += OnMouseDown;
                    viewport.MouseMove += OnMouseMove;
                    viewport.MouseUp += OnMouseUp;
                }
            }
        }

        /// <summary>
        /// The view model is read at event time, so the handler reaches its current value; with no
        /// view model or no current tool the event is ignored.
        /// </summary>
        private static void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is HelixViewport3D viewport)
            {
                var vm = GetViewModel(viewport);
                vm?.CurrentTool?.OnMouseDown(vm, viewport, e);
            }
        }

        private static void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is HelixViewport3D viewport)
            {
                var vm = GetViewModel(viewport);
                vm?.CurrentTool?.OnMouseMove(vm, viewport, e);
            }
        }

        private static void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is HelixViewport3D viewport)
            {
                var vm = GetViewModel(viewport);
                vm?.CurrentTool?.OnMouseUp(vm, viewport, e);
            }
        }

        public static ObservableCollection<SceneObject>? GetObjects(DependencyObject obj) => (ObservableCollection<SceneObject>?)obj.GetValue(ObjectsProperty);

        public static void SetObjects(DependencyObject obj, ObservableCollection<SceneObject>? value) => obj.SetValue(ObjectsProperty, value);

        public static SceneObject? GetSelectedObject(DependencyObject obj) => (SceneObject?)obj.GetValue(SelectedObjectProperty);

        public static void SetSelectedObject(DependencyObject obj, SceneObject? value) => obj.SetValue(SelectedObjectProperty, value);

        public static readonly DependencyProperty ObjectsProperty =
            DependencyProperty.RegisterAttached("Objects", typeof(ObservableCollection<SceneObject>), typeof(SceneBinder), new PropertyMetadata(null, OnObjectsChanged));

        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.RegisterAttached("SelectedObject", typeof(SceneObject), typeof(SceneBinder), new PropertyMetadata(null, OnSelectedObjectChanged));

        /// <summary>
        /// Swapping collections tears everything down and rebuilds from the new one; setting null
        /// only tears down.
        /// </summary>
        private static void OnObjectsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HelixViewport3D viewport)
            {
                if (e.OldValue is ObservableCollection<SceneObject> oldColl)
                {
                    if (_collectionHandlers.TryGetValue(viewport, out var oldHandler))
                    {
                        oldColl.CollectionChanged -= oldHandler;
                        _collectionHandlers.Remove(viewport);
                    }
                    // Clears every child of the viewport, not only visuals made here, and empties
                    // the static maps shared with any other viewport.
                    viewport.Children.Clear();
                    _objectMap.Clear();
                    _visualMap.Clear();
                    _currentManipulator = null;
                    _currentManipulatorTarget = null;
                }

                if (e.NewValue is ObservableCollection<SceneObject> newColl)
                {
                    // The lambda carries the viewport so OnCollectionChanged knows which viewport
                    // to update.
                    System.Collections.Specialized.NotifyCollectionChangedEventHandler newHandler = (s, args) => OnCollectionChanged(s, args, viewport);
                    _collectionHandlers[viewport] = newHandler;
                    newColl.CollectionChanged += newHandler;
                    // Objects already in the collection get visuals now; later additions arrive
                    // through the handler.
                    foreach (var obj in newColl)
                    {
                        AddVisual(viewport, obj);
                    }
                }
            }
        }

        /// <summary>
        /// Add, Remove, Replace and Reset are handled; Move produces no visual change.
        /// </summary>
        private static void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e, HelixViewport3D viewport)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (SceneObject obj in e.NewItems!)
                {
                    AddVisual(viewport, obj);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (SceneObject obj in e.OldItems!)
                {
                    RemoveVisual(viewport, obj);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                // Replace, as raised by assigning collection[i], removes the old object's visual
                // and adds the new one's.
                foreach (SceneObject obj in e.OldItems!)
                {
                    RemoveVisual(viewport, obj);
                }
                foreach (SceneObject obj in e.NewItems!)
                {
                    AddVisual(viewport, obj);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // A Reset, as raised by clearing an ObservableCollection, carries no OldItems, so
                // the viewport and maps are wiped wholesale instead of item by item.
                viewport.Children.Clear();
                _objectMap.Clear();
                _visualMap.Clear();
                _currentManipulator = null;
                _currentManipulatorTarget = null;
            }
        }

        /// <summary>
        /// Builds the shape for the object's type, hooks it to the object's changes and registers
        /// it in the viewport and both maps; a type with no case adds nothing.
        /// </summary>
        private static void AddVisual(HelixViewport3D viewport, SceneObject obj)
        {
            Visual3D? visual = null;
            
            // Sizes are in model units before Scale applies; for example a Column is a 0.3 by 0.3
            // box 3 high, so Scale (2,2,2) shows it 6 high.
            switch (obj.Type)
            {
                case BlockType.Cube:
                    visual = new BoxVisual3D { Width = 1, Height = 1, Length = 1 };
                    break;
                case BlockType.Sphere:
                    visual = new SphereVisual3D { Radius = 0.5 };
                    break;
                case BlockType.Cylinder:
                    visual = new TruncatedConeVisual3D { BaseRadius = 0.5, TopRadius = 0.5, Height = 1 };
                    break;
                case BlockType.Column:
                    visual = new BoxVisual3D { Width = 0.3, Length = 0.3, Height = 3 };
                    break;
                case BlockType.Beam:
                    visual = new BoxVisual3D { Width = 0.3, Length = 5.0, Height = 0.5 };
                    break;
                case BlockType.CMUWall:
                    visual = new BoxVisual3D { Width = 0.2, Length = 2.0, Height = 3.0 };
                    break;
                case BlockType.Connection:
                    visual = new SphereVisual3D { Radius = 0.15, Material = Materials.Red };
                    break;
                case BlockType.GridLine:
                    visual = new TruncatedConeVisual3D { BaseRadius = 0.02, TopRadius = 0.02, Height = 10, Material = Materials.DarkGray };
                    break;
                case BlockType.UIIndicator:
                    visual = new BillboardTextVisual3D 
                    { 
                        Text = "+", 
                        Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGreen),
                        Background = System.Windows.Media.Brushes.Transparent,
                        FontSize = 24,
                        Position = new Point3D(0,0,0)
                    };
                    break;
            }

            // Only ModelVisual3D visuals get a transform and change hooks; UpdateTransform runs
            // once here so the visual starts at the object's current pose.
            if (visual is ModelVisual3D model3D)
            {
                UpdateTransform(model3D, obj);
                // Any property change, IsSelected included, rebuilds the whole transform. These
                // handlers are not detached when a visual goes away, so the type handler below
                // acts only while the map still shows this exact visual; handlers of replaced
                // visuals then do nothing.
                obj.PropertyChanged += (s, e) => UpdateTransform(model3D, obj);
                // A new type needs a new shape, so the shown visual is replaced; the place tool's
                // ghost changes type when another block type is picked.
                obj.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(SceneObject.Type) && _objectMap.TryGetValue(obj, out var shown) && shown == model3D) { RemoveVisual(viewport, obj); AddVisual(viewport, obj); } };
            }

            if (visual != null)
            {
                viewport.Children.Add(visual);
                // The indexer overwrites, so an object added twice is mapped only to its latest
                // visual.
                _objectMap[obj] = visual;
                _visualMap[visual] = obj;
            }
        }

        /// <summary>
        /// Does nothing for an unmapped object; the manipulator is removed too when it targets this
        /// visual, so no handle is left on a removed shape.
        /// </summary>
        private static void RemoveVisual(HelixViewport3D viewport, SceneObject obj)
        {
            if (_objectMap.TryGetValue(obj, out var visual))
            {
                viewport.Children.Remove(visual);
                _objectMap.Remove(obj);
                _visualMap.Remove(visual);

                if (_currentManipulator != null && _currentManipulatorTarget == visual)
                {
                    viewport.Children.Remove(_currentManipulator);
                    _currentManipulator = null;
                    _currentManipulatorTarget = null;
                }
            }
        }

        private static void UpdateTransform(ModelVisual3D visual, SceneObject obj)
        {
            // A new group is built on every call, replacing whatever transform the visual had,
            // including one set by a manipulator drag.
            var group = new Transform3DGroup();
            // Order is scale, then rotations about X, Y and Z in degrees, then translation. For
            // example Scale (2,1,1), Rotation (0,0,90), Position (5,0,0) takes point (1,0,0) to
            // (2,0,0), then (0,2,0), then (5,2,0). Scale and rotation leave the origin fixed, so
            // the origin lands exactly on Position, which the drag write-back relies on.
            group.Children.Add(new ScaleTransform3D(obj.Scale));
            group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), obj.Rotation.X)));
            group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), obj.Rotation.Y)));
            group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), obj.Rotation.Z)));
            group.Children.Add(new TranslateTransform3D(obj.Position.X, obj.Position.Y, obj.Position.Z));
            visual.Transform = group;
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HelixViewport3D viewport)
            {
                // The old write-back is detached and the old manipulator removed before any new
                // one is made, so only one manipulator and one write-back exist at a time; a null
                // or unmapped selection leaves none.
                var newObj = e.NewValue as SceneObject;

                if (_dragWriteBack is { } drag)
                    _transformDescriptor.RemoveValueChanged(drag.Visual, drag.Handler);
                _dragWriteBack = null;

                // Remove previous manipulator
                if (_currentManipulator != null)
                {
                    viewport.Children.Remove(_currentManipulator);
                    _currentManipulator = null;
                    _currentManipulatorTarget = null;
                }

                // Only a mapped ModelVisual3D gets a manipulator, bound to that visual.
                if (newObj != null && _objectMap.TryGetValue(newObj, out var visual) && visual is ModelVisual3D model3D)
                {
                    _currentManipulator = new CombinedManipulator();
                    _currentManipulator.Bind(model3D);
                    viewport.Children.Add(_currentManipulator);
                    _currentManipulatorTarget = visual;
                    // A drag changes only the visual's transform; its translation is written back
                    // to the object, or the next rebuild from the object (e.g. on deselection)
                    // would put the object back where it was.
                    EventHandler writeBack = (s, _) => newObj.Position = model3D.Transform.Transform(new Point3D(0, 0, 0));
                    // Transforming the origin yields the transform's translation, so only Position
                    // is written and any rotation or scale from the drag is not copied to the
                    // object. The pair is stored so the next selection change can detach this
                    // handler.
                    _transformDescriptor.AddValueChanged(model3D, writeBack);
                    _dragWriteBack = (model3D, writeBack);
                }
            }
        }
    }
}
