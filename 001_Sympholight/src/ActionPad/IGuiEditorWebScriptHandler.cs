using Torverex.Content.Model;
using System.Collections.Generic;

namespace Sympholight.ActionPad
{
    /// <summary>
    /// The calls the designer makes into the editor page hosted in the browser (implemented by
    /// <see cref="GuiEditorWebScriptHandler"/>).
    /// </summary>
    public interface IGuiEditorWebScriptHandler
    {
        void Create(string json, string tabpageId);

        void Delete(string json, string tabpageId);

        void Update(string json, string tabpageId);

        string Paste(string json, string tabpageId, int gapX, int gapY);

        List<string> GetSelectedControls();

        bool TabpageExist(string tabpageId);

        void CreateTabPage(string json, bool bCloseButton, bool bNewId);

        void CreateTabPage(string json, bool bCloseButton, bool bNewId, int defaultIndex);

        void CreateTabPage(bool bCloseButton);

        void RemoveTabPage(string id, bool showConfirmMessage = false);

        void SetActiveTabPage(string id);

        string GetActiveTabId();

        void Activated();

        void UnselectAll();

        void SetSelectedControl(string json, string tabpageId);

        void SetSelectedControl(string json);

        string RunCustom(string funcName, object parameter1, object parameter2);

        void Focus();

        void ShowTabbar(bool show);

        void SetTabbarBackground(DesignTimeContentObject spec);

        void ModeChanged();

        void UpdateSubscribedValueRequest(string name, string value);
    }
}
