/*
 * Name-based lookups for action pads: a category's type, GUID, property values and identifiers,
 * whether a property is a runtime one, and tab page names resolved several ways, some relative to
 * a tab id.
 */
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace SympholightCore.ActionPad
{
    public interface IActionPadHandler
    {
        string GetCategoryType(string name);
        string GetCategoryGuid(string name);
        string GetPropertyValue(string categoryName, string propertyName);
        string GetPropertyValue(string categoryName, ContentObjectPropertyDescriptor propertyDescriptor);
        string GetPropertyIdentifer(string categoryName, string propertyName);
        string GetTabpageNamebyAbsolute(string name);
        string GetTabpageName(string name, string tabId);
        string GetTabpageNamebyType(string name, string tabId);
        string GetTabpageNamebyRelative(string name, string tabId);
        bool IsRuntimeProperty(string categoryName, string propertyName);
    }
}
