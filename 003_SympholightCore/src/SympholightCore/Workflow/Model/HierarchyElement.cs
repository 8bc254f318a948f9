/*
 * Holds placement and display data for one item grouped by category and sub-category. Two sort
 * orders, a tooltip, and visibility and checkbox flags are all fixed at construction. Only the
 * display name can change afterwards, and each real change raises DisplayNameChanged with the old
 * and new text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using EventArgs = Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string>;

namespace SympholightCore.Workflow.Model;

[ExcludeFromCodeCoverage]
[PublicAPI]
public class HierarchyElement
{
    private readonly string _category;
    private readonly int _categorySortOrder;
    private readonly int _blockSortOrder;
    private readonly string _subCategory;
    private readonly string _toolTip;
    private readonly bool _showCheckBoxOnLeafItem;
    private readonly bool _isVisible;
    private readonly bool _showSubHeaderOnlyInTemplateMode;
    private string _itemDisplayName;

    public string ToolTip => _toolTip;
    public bool IsVisible => _isVisible;
    public bool ShowSubHeaderOnlyInTemplateMode => _showSubHeaderOnlyInTemplateMode;
    public bool ShowCheckBoxOnLeafItem => _showCheckBoxOnLeafItem;

    public string DisplayName
    {
        get => _itemDisplayName;

        set
        {
            // Both checks are evaluated. A null value is ignored, so the name cannot be cleared
            // once set, and assigning an equal string raises no event.
            if (value != null  &  (value != _itemDisplayName))
            {
                var oldValue = _itemDisplayName;
                _itemDisplayName = value;
                DisplayNameChanged?.Invoke(this, new EventArgs(oldValue, _itemDisplayName));
            }
        }
    }

    public event EventHandler<EventArgs> DisplayNameChanged;
    public string Category => _category;
    public string SubCategory => _subCategory;
    public int CategorySortOrder => _categorySortOrder;
    public int BlockSortOrder => _blockSortOrder;

    public HierarchyElement(string category, string subCategory, int categorySortOder, int blockSortOrder,
                            string itemDisplayName, string tooltipText, bool isVisible = true, bool showCheckBoxOnLeafItem = true, bool showSubHeaderOnlyInTemplateMode=false)
    {
        _category = category;
        _subCategory = subCategory;
        _categorySortOrder = categorySortOder;
        _blockSortOrder = blockSortOrder;

        // Goes through the setter, so a null itemDisplayName leaves the name null; no handler can
        // be attached yet, so no event fires here.
        DisplayName = itemDisplayName;
        _toolTip = tooltipText;
        _showCheckBoxOnLeafItem = showCheckBoxOnLeafItem;
        _showSubHeaderOnlyInTemplateMode = showSubHeaderOnlyInTemplateMode;
        _isVisible = isVisible;
    }

    /// <summary>
    ///  copy constructor
    /// </summary>
    /// <param name="other"></param>
    public HierarchyElement(HierarchyElement other)
    {
        _category = other.Category;
        _subCategory = other.SubCategory;
        // Only values are copied: the new instance starts with no DisplayNameChanged subscribers,
        // and a null source name stays null.
        DisplayName = other.DisplayName;
        _categorySortOrder = other.CategorySortOrder;
        _blockSortOrder = other.BlockSortOrder;
        _toolTip = other.ToolTip;
        _showCheckBoxOnLeafItem = other.ShowCheckBoxOnLeafItem;
        _isVisible = other.IsVisible;
        _showSubHeaderOnlyInTemplateMode = other.ShowSubHeaderOnlyInTemplateMode;
    }
}
