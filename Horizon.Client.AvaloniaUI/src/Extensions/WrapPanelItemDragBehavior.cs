using System;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;
using Avalonia.Controls;
using Avalonia.Media.Transformation;
using Horizon.Client.Contracts;
using Prism.Ioc;
using Action = System.Action;

namespace Horizon.Client.Extensions;

/// <summary>
/// Allows drag behaviors on Wrap panels.
/// </summary>
public class WrapPanelItemDragBehavior : Behavior<Control>
{
    #region Properties

    /// <summary>
    /// The horizontal drag threshold before drag is engaged.
    /// </summary>
    public static readonly StyledProperty<double> HorizontalDragThresholdProperty =
        AvaloniaProperty.Register<WrapPanelItemDragBehavior, double>(nameof(HorizontalDragThreshold), 3.0);

    public double HorizontalDragThreshold
    {
        get => GetValue(HorizontalDragThresholdProperty);
        set => SetValue(HorizontalDragThresholdProperty, value);
    }

    /// <summary>
    /// The vertical drag threshold before drag is engaged.
    /// </summary>
    public static readonly StyledProperty<double> VerticalDragThresholdProperty =
        AvaloniaProperty.Register<WrapPanelItemDragBehavior, double>(nameof(VerticalDragThreshold), 3.0);

    public double VerticalDragThreshold
    {
        get => GetValue(VerticalDragThresholdProperty);
        set => SetValue(VerticalDragThresholdProperty, value);
    }

    /// <summary>
    /// An action to invoke after an item is dropped into a new location in the collection.
    /// </summary>
    public static readonly StyledProperty<Action> DropActionProperty =
        AvaloniaProperty.Register<WrapPanelItemDragBehavior, Action>(nameof(DropAction), default(Action));

    public Action DropAction
    {
        get => GetValue(DropActionProperty);
        set => SetValue(DropActionProperty, value);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Flag indicating that dragging is enabled
    /// </summary>
    private bool enableDrag;

    /// <summary>
    /// Flag indicating that dragging has started
    /// </summary>
    private bool dragStarted;

    /// <summary>
    /// Holds the original position of the mouse pointer when dragging starts
    /// </summary>
    private Point startDragPosition;

    /// <summary>
    /// Index of item that is being dragged
    /// </summary>
    private int draggedIndex;

    /// <summary>
    /// Index of item where the item is being dragged
    /// </summary>
    private int targetIndex;

    /// <summary>
    /// Reference to ItemsControl object
    /// </summary>
    private ItemsControl itemsControl;

    /// <summary>
    /// Reference to the Item Control being dragged
    /// </summary>
    private Control draggedContainer;

    /// <summary>
    /// Flag to indicate if pointer is captured
    /// </summary>
    private bool captured;

    /// <summary>
    /// The visual <see cref="AdornerLayer"/> to which the adorner is attached.
    /// </summary>
    private AdornerLayer adornerLayer;

    /// <summary>
    /// The starting position of the drag adorner when it is initially added, used for anchoring the adorner
    /// to maintain its position relative to the dragged item.
    /// </summary>
    private Point adornerStartPosition;

    #endregion

    /// <summary>
    /// Handlers are attached only when this control's logical parent is an ItemsControl; otherwise
    /// the behavior stays inert. The attached control itself is the item that gets dragged.
    /// </summary>
    protected override void OnAttachedToVisualTree()
    {
        if (AssociatedObject != null)
        {
            var panel = AssociatedObject?.Parent as ItemsControl;

            if (panel != null)
            {
                AssociatedObject.AddHandler(InputElement.PointerReleasedEvent, PointerReleased, RoutingStrategies.Bubble);
                AssociatedObject.AddHandler(InputElement.PointerPressedEvent, PointerPressed, RoutingStrategies.Bubble);
                AssociatedObject.AddHandler(InputElement.PointerMovedEvent, PointerMoved, RoutingStrategies.Bubble);
                AssociatedObject.AddHandler(InputElement.PointerCaptureLostEvent, PointerCaptureLost, RoutingStrategies.Bubble);
                itemsControl = panel;
            }
        }
    }

    /// <summary>
    /// Only the handlers are removed; the ItemsControl reference is kept.
    /// </summary>
    protected override void OnDetachedFromVisualTree()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.RemoveHandler(InputElement.PointerReleasedEvent, PointerReleased);
            AssociatedObject.RemoveHandler(InputElement.PointerPressedEvent, PointerPressed);
            AssociatedObject.RemoveHandler(InputElement.PointerMovedEvent, PointerMoved);
            AssociatedObject.RemoveHandler(InputElement.PointerCaptureLostEvent, PointerCaptureLost);
        }
    }

    #region Methods

    /// <summary>
    /// Prepares for item dragging 
    /// </summary>
    private void PointerPressed(object sender, PointerPressedEventArgs e)
    {
        if (itemsControl == null || AssociatedObject == null)
        {
            return;
        }

        var properties = e.GetCurrentPoint(AssociatedObject).Properties;

        // Only a left press arms a drag. The start position is in ItemsControl coordinates, the
        // same space used for the drag vector and the insert index. An index of -1 means none.
        if (properties.IsLeftButtonPressed)
        {
            enableDrag = true;
            dragStarted = false;
            startDragPosition = e.GetPosition(itemsControl);
            draggedIndex = -1;
            targetIndex = -1;
            draggedContainer = AssociatedObject;
            
            if (draggedContainer != null)
            {
                SetDraggingPseudoClasses(draggedContainer, true);
            }

            // Every container gets a zero translate, so later moves only replace existing
            // transforms.
            AddTransforms(itemsControl);
            // This flag is set without taking pointer capture; it only gates the move and release
            // handlers.
            captured = true;
        }
    }

    /// <summary>
    /// Moves dragged item to new position
    /// </summary>
    private void PointerMoved(object sender, PointerEventArgs e)
    {
        if (itemsControl == null || AssociatedObject == null)
        {
            return;
        }

        var eventArgsPosition = e.GetPosition(itemsControl);

        if (itemsControl == null || !new Rect(itemsControl.Bounds.Size).Contains(eventArgsPosition))
        {
            return;
        }

        var properties = e.GetCurrentPoint(AssociatedObject).Properties;

        if (captured && properties.IsLeftButtonPressed)
        {
            if (itemsControl?.Items == null || draggedContainer?.RenderTransform == null || !enableDrag)
            {
                return;
            }

            Vector vector = eventArgsPosition - startDragPosition;

            if (!dragStarted)
            {
                var horizontalDragThreshold = HorizontalDragThreshold;
                var verticalDragThreshold = VerticalDragThreshold;

                // The drag engages once either axis reaches its threshold. With the defaults of 3,
                // a move of (2, 2) stays idle and (3, 0) starts the drag.
                if (Math.Abs(vector.X) < horizontalDragThreshold && Math.Abs(vector.Y) < verticalDragThreshold)
                {
                    return;
                }

                dragStarted = true;
                // The dragged index is resolved once, when the drag engages.
                draggedIndex = itemsControl.IndexFromContainer(draggedContainer);
                targetIndex = -1;
                AddAdorner();
            }

            // The whole adorner layer is shifted by the start offset plus the pointer delta, so
            // the ghost follows the pointer.
            SetTranslateTransform(
                adornerLayer,
                adornerStartPosition.X + vector.X,
                adornerStartPosition.Y + vector.Y
                );

            var insertIndex = CalculateInsertIndex(eventArgsPosition);

            // Work is done only when the slot changes. The previous target slides back to 0 and
            // the new one is nudged 20 to the right as a hint. Hovering the item's own slot gives
            // no nudge.
            if (targetIndex != insertIndex)
            {
                if (targetIndex >= 0)
                {
                    SetTranslateTransform(itemsControl.ContainerFromIndex(targetIndex), 0, 0);
                }

                if (insertIndex >= 0 && insertIndex != draggedIndex)
                {
                    SetTranslateTransform(itemsControl.ContainerFromIndex(insertIndex), 20, 0);
                }

                targetIndex = insertIndex;
            }
        }
    }

    /// <summary>
    /// The drag operation completes on left mouse button release
    /// </summary>
    private void PointerReleased(object sender, PointerReleasedEventArgs e)
    {
        if (captured)
        {
            if (e.InitialPressMouseButton == MouseButton.Left)
            {
                // A release outside the ItemsControl cancels the move, but DropAction still fires
                // if the drag had started.
                if (!((itemsControl != null) && (new Rect(itemsControl.Bounds.Size).Contains(e.GetCurrentPoint(itemsControl).Position))))
                {
                    targetIndex = -1;
                }

                Released(sender);
            }

            captured = false;
        }
    }

    /// <summary>
    /// Ends the drag operation if pointer capture has been lost before a mouse up even occurs.
    /// </summary>
    private void PointerCaptureLost(object sender, PointerCaptureLostEventArgs e)
    {
        // Losing capture is treated as a cancelled drop.
        targetIndex = -1;
        Released(sender);
        captured = false;
    }

    /// <summary>
    /// Handles a released event occuring within the collection to complete potential drag drop.
    /// </summary>
    private void Released(object sender)
    {
        // No-op unless a press armed the drag. This makes a release followed by a capture loss run
        // cleanup only once.
        if (!enableDrag)
        {
            return;
        }

        // This clears every child of the layer, not only the drag presenter.
        adornerLayer?.Children.Clear();

        if (adornerLayer != null)
        {
            adornerLayer.RenderTransform = null;
        }

        if (draggedContainer != null)
        {
            AdornerLayer.SetAdornedElement(draggedContainer, null);
        }

        RemoveTransforms(itemsControl);

        if (itemsControl != null)
        {
            foreach (var container in itemsControl.GetRealizedContainers())
            {
                SetDraggingPseudoClasses(container, true);
            }
        }

        // DropAction fires for any drag that started, even when nothing moved or the drop was
        // cancelled.
        if (dragStarted)
        {
            if (draggedIndex >= 0 && targetIndex >= 0 && draggedIndex != targetIndex)
            {
                MoveDraggedItem(itemsControl, draggedIndex, targetIndex);
            }

            // Fire an action to notify if requested
            DropAction?.Invoke();
        }

        if (itemsControl != null)
        {
            foreach (var container in itemsControl.GetRealizedContainers())
            {
                SetDraggingPseudoClasses(container, false);
            }
        }
        
        if (draggedContainer != null)
        {
            SetDraggingPseudoClasses(draggedContainer, false);
        }

        // Ready for the next drag-drop
        draggedIndex = -1;
        targetIndex = -1;
        enableDrag = false;
        dragStarted = false;
        draggedContainer = null;
    }

    /// <summary>
    /// Adds the visual adorner for the container being dragged.
    /// </summary>
    private void AddAdorner()
    {
        if (draggedContainer == null)
        {
            return;
        }

        // Without an adorner layer or a resolvable IApplication, no ghost is shown, but reordering
        // still works.
        adornerLayer = AdornerLayer.GetAdornerLayer(draggedContainer);

        if (adornerLayer == null)
        {
            return;
        }
        
        var app = ContainerLocator.Current?.Resolve<IApplication>();

        if (app == null)
        {
            return;
        }

        // The ghost copies the tile's size, data and template, plus the tile resources, so it
        // looks like the tile. The container must be a ContentControl for the template cast.
        ContentPresenter presenter = new()
        {
            Content = draggedContainer.DataContext,
            Width = draggedContainer.Bounds.Width,
            Height = draggedContainer.Bounds.Height,
            BorderBrush = app.Lookup<IBrush>("TileBorder"),
            BorderThickness = app.Lookup<Avalonia.Thickness>("TileBorderHighlightThickness"),
            CornerRadius = app.Lookup<CornerRadius>("TileCornerRadius"),
            ContentTemplate = (draggedContainer as ContentControl).ContentTemplate,
            Background = app.Lookup<IBrush>("TileBackground")
        };

        adornerLayer.Children.Add(presenter);
        AdornerLayer.SetAdornedElement(draggedContainer, presenter);
        // The container's top-left goes from ItemsControl coordinates through screen space into
        // top-level client space, because the layer's translate applies in that space.
        adornerStartPosition = TopLevel.GetTopLevel(draggedContainer).PointToClient(itemsControl.PointToScreen(draggedContainer.Bounds.TopLeft));
        adornerLayer.RenderTransform = new TranslateTransform(adornerStartPosition.X, adornerStartPosition.Y);
    }

    /// <summary>
    /// Adds a transform to each container, which is used to move items around during drag and drop.
    /// </summary>
    private void AddTransforms(ItemsControl itemsControl)
    {
        // Containers that are not realized come back null and are skipped by
        // SetTranslateTransform.
        if (itemsControl?.Items == null)
        {
            return;
        }

        for (int i = 0; i < itemsControl.ItemCount; i++)
        {
            SetTranslateTransform(itemsControl.ContainerFromIndex(i), 0, 0);
        }
    }

    /// <summary>
    /// Resets the transform of each container item control which is used to move items around during the drag and drop.
    /// </summary>
    private void RemoveTransforms(ItemsControl itemsControl)
    {
        if (itemsControl?.Items == null)
        {
            return;
        }

        for (int i = 0; i < itemsControl.ItemCount; i++)
        {
            SetTranslateTransform(itemsControl.ContainerFromIndex(i), 0, 0);
        }
    }

    /// <summary>
    /// Update the item source collection after the item has been dropped at new location.
    /// </summary>
    /// <param name="itemsControl">Items control.</param>
    /// <param name="draggedIndex">Index of dragged item.</param>
    /// <param name="targetIndex">Index of target position.</param>
    private void MoveDraggedItem(ItemsControl itemsControl, int draggedIndex, int targetIndex)
    {
        // targetIndex is an insertion slot before the item at that index, from 0 to Count. Moving
        // forward, the removal shifts later items down by one, hence targetIndex - 1. Dragged 1 to
        // slot 4: remove at 1, insert at 3. Slot dragged + 1 is the item's own place, so nothing
        // moves.
        if (itemsControl?.ItemsSource is System.Collections.IList list)
        {
            var item = list[draggedIndex];

            if (draggedIndex < targetIndex)
            {
                if (targetIndex - draggedIndex > 1)
                {
                    list.RemoveAt(draggedIndex);
                    list.Insert(targetIndex - 1, item);
                }
            }
            else
            {
                list.RemoveAt(draggedIndex);
                list.Insert(targetIndex, item);
            }

            if (itemsControl is SelectingItemsControl selector)
            {
                selector.SelectedIndex = draggedIndex < targetIndex ? targetIndex - 1 : targetIndex;
            }
        }
        else
        {
            // Used when ItemsSource is not an IList. A read-only Items collection is left
            // unchanged.
            var items = itemsControl?.Items;

            if (items != null && !items.IsReadOnly)
            {
                var item = items[draggedIndex];

                if (draggedIndex < targetIndex)
                {
                    if (targetIndex - draggedIndex > 1)
                    {
                        items.RemoveAt(draggedIndex);
                        items.Insert(targetIndex - 1, item);
                    }
                }
                else
                {
                    items.RemoveAt(draggedIndex);
                    items.Insert(targetIndex, item);
                }

                if (itemsControl is SelectingItemsControl selector)
                {
                    selector.SelectedIndex = draggedIndex < targetIndex ? targetIndex - 1 : targetIndex;
                }
            }
        }
    }

    /// <summary>
    /// Calculates the index the dragged item should be placed at based on the mouse position.
    /// </summary>
    /// <param name="position">Position of the mouse</param>
    /// <returns>Calculated insert index or -1 if position is invalid.</returns>
    private int CalculateInsertIndex(Point position)
    {
        // Early validation
        if (itemsControl == null)
        {
            return -1;
        }

        // First pass: Check containers more strictly for exact position matches
        for (int i = 0; i < itemsControl.ItemCount; i++)
        {
            // Containers that are not realized are skipped in every pass.
            var itemContainer = itemsControl.ContainerFromIndex(i);
            
            if (itemContainer != null)
            {
                var itemBounds = itemContainer.Bounds;

                // The left half maps to the slot before item i, the right half to the slot after.
                // For an item at Left 0 and Width 100, x = 30 gives i and x = 70 gives i + 1.
                Rect leftHalf = new(itemBounds.Left, itemBounds.Top, itemBounds.Width / 2, itemBounds.Height);
                Rect rightHalf = new(itemBounds.Left + itemBounds.Width / 2, itemBounds.Top, itemBounds.Width / 2, itemBounds.Height);

                if (leftHalf.Contains(position))
                {
                    return i;
                }
                else if (rightHalf.Contains(position))
                {
                    return i + 1;
                }
            }
        }

        // Second pass: check for left border by vertical boundaries. Is checked before the right border to privent not proper detecting at the left border
        for (int i = 0; i < itemsControl.ItemCount; i++)
        {
            // This catches a gap in a row. The forward scan picks the first item, in list order,
            // whose left edge lies to the right of the pointer in that row.
            var itemContainer = itemsControl.ContainerFromIndex(i);

            if (itemContainer != null)
            {
                var itemBounds = itemContainer.Bounds;

                // Check if position is vertically within this item's bounds
                if (position.Y >= itemBounds.Top && position.Y <= itemBounds.Bottom && position.X < itemBounds.Left)
                {
                    return i; // At the left border of this item
                }
            }
        }

        // Third pass: Check for right border by vertical boundaries
        for (int i = itemsControl.ItemCount - 1; i >= 0; i--)
        {
            // This scans backward, so a gap on the right maps after the last item, in list order,
            // lying to the pointer's left in that row.
            var itemContainer = itemsControl.ContainerFromIndex(i);

            if (itemContainer != null)
            {
                var itemBounds = itemContainer.Bounds;

                // Check if position is vertically within this item's bounds
                if (position.Y >= itemBounds.Top && position.Y <= itemBounds.Bottom && position.X > itemBounds.Right)
                {
                    return i + 1; // At the right border of this item
                }
            }
        }

        // -1 means the pointer lies in no item's row, so no slot is highlighted.
        return -1;
    }


    /// <summary>
    /// Sets or removes the ":dragging" pseudo-class from a <see cref="Control"/> to update its state during drag-and-drop operations.
    /// </summary>
    private void SetDraggingPseudoClasses(Control control, bool isDragging)
    {
        // Names starting with ':' go through IPseudoClasses, because Classes.Add rejects
        // pseudo-classes.
        if (isDragging)
        {
            ((IPseudoClasses)control.Classes).Add(":dragging");
        }
        else
        {
            ((IPseudoClasses)control.Classes).Remove(":dragging");
        }
    }

    /// <summary>
    /// Sets the translate transform on given container
    /// </summary>
    /// <param name="control">visual object</param>
    /// <param name="x">horizontal translation</param>
    /// <param name="y">vertical translation</param>
    private void SetTranslateTransform(Control control, double x, double y)
    {
        if (control != null)
        {
            // This replaces the whole RenderTransform with a single translate; any other transform
            // on the control is overwritten.
            TransformOperations.Builder builder = new(1);
            builder.AppendTranslate(x, y);
            control.RenderTransform = builder.Build();
        }
    }

    #endregion
}
