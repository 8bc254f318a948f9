namespace Sympholight.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class for the ActionPad GUI editor's command texts, shortcut labels
    ///   and descriptions (the .resx with the texts is not in this tree): each text is its resource key.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class GuiEditorResources {
        
        internal GuiEditorResources() {
        }
        
        public static string C => nameof(C);
        public static string Control => nameof(Control);
        public static string Delete => nameof(Delete);
        public static string GuiEditor => nameof(GuiEditor);
        public static string GuiEditorAlignBottom => nameof(GuiEditorAlignBottom);
        public static string GuiEditorAlignBottom_Text => nameof(GuiEditorAlignBottom_Text);
        public static string GuiEditorAlignHorizontalCenter => nameof(GuiEditorAlignHorizontalCenter);
        public static string GuiEditorAlignHorizontalCenter_Text => nameof(GuiEditorAlignHorizontalCenter_Text);
        public static string GuiEditorAlignLeft => nameof(GuiEditorAlignLeft);
        public static string GuiEditorAlignLeft_Text => nameof(GuiEditorAlignLeft_Text);
        public static string GuiEditorAlignRight => nameof(GuiEditorAlignRight);
        public static string GuiEditorAlignRight_Text => nameof(GuiEditorAlignRight_Text);
        public static string GuiEditorAlignTop => nameof(GuiEditorAlignTop);
        public static string GuiEditorAlignTop_Text => nameof(GuiEditorAlignTop_Text);
        public static string GuiEditorAlignVerticalCenter => nameof(GuiEditorAlignVerticalCenter);
        public static string GuiEditorAlignVerticalCenter_Text => nameof(GuiEditorAlignVerticalCenter_Text);
        public static string GuiEditorApplyThemeAllPages => nameof(GuiEditorApplyThemeAllPages);
        public static string GuiEditorApplyThemeAllPages_Text => nameof(GuiEditorApplyThemeAllPages_Text);
        public static string GuiEditorApplyThemeCurrentPage => nameof(GuiEditorApplyThemeCurrentPage);
        public static string GuiEditorApplyThemeCurrentPage_Text => nameof(GuiEditorApplyThemeCurrentPage_Text);
        public static string GuiEditorApplyThemeSelectedControls => nameof(GuiEditorApplyThemeSelectedControls);
        public static string GuiEditorApplyThemeSelectedControls_Text => nameof(GuiEditorApplyThemeSelectedControls_Text);
        public static string GuiEditorBringForward => nameof(GuiEditorBringForward);
        public static string GuiEditorBringForward_Text => nameof(GuiEditorBringForward_Text);
        public static string GuiEditorBringToFront => nameof(GuiEditorBringToFront);
        public static string GuiEditorBringToFront_Text => nameof(GuiEditorBringToFront_Text);
        public static string GuiEditorCreateTabPage => nameof(GuiEditorCreateTabPage);
        public static string GuiEditorCreateTabPage_Text => nameof(GuiEditorCreateTabPage_Text);
        public static string GuiEditorCreateThemeTabPage => nameof(GuiEditorCreateThemeTabPage);
        public static string GuiEditorCreateThemeTabPage_Text => nameof(GuiEditorCreateThemeTabPage_Text);
        public static string GuiEditorDistributeBottom => nameof(GuiEditorDistributeBottom);
        public static string GuiEditorDistributeBottom_Text => nameof(GuiEditorDistributeBottom_Text);
        public static string GuiEditorDistributeHorizontalCenter => nameof(GuiEditorDistributeHorizontalCenter);
        public static string GuiEditorDistributeHorizontalCenter_Text => nameof(GuiEditorDistributeHorizontalCenter_Text);
        public static string GuiEditorDistributeLeft => nameof(GuiEditorDistributeLeft);
        public static string GuiEditorDistributeLeft_Text => nameof(GuiEditorDistributeLeft_Text);
        public static string GuiEditorDistributeRight => nameof(GuiEditorDistributeRight);
        public static string GuiEditorDistributeRight_Text => nameof(GuiEditorDistributeRight_Text);
        public static string GuiEditorDistributeTop => nameof(GuiEditorDistributeTop);
        public static string GuiEditorDistributeTop_Text => nameof(GuiEditorDistributeTop_Text);
        public static string GuiEditorDistributeVerticalCenter => nameof(GuiEditorDistributeVerticalCenter);
        public static string GuiEditorDistributeVerticalCenter_Text => nameof(GuiEditorDistributeVerticalCenter_Text);
        public static string GuiEditorRunInBrowser => nameof(GuiEditorRunInBrowser);
        public static string GuiEditorRunInBrowser_Text => nameof(GuiEditorRunInBrowser_Text);
        public static string GuiEditorSendBackward => nameof(GuiEditorSendBackward);
        public static string GuiEditorSendBackward_Text => nameof(GuiEditorSendBackward_Text);
        public static string GuiEditorSendToBack => nameof(GuiEditorSendToBack);
        public static string GuiEditorSendToBack_Text => nameof(GuiEditorSendToBack_Text);
        public static string GuiEditorSpaceHorizontally => nameof(GuiEditorSpaceHorizontally);
        public static string GuiEditorSpaceHorizontally_Text => nameof(GuiEditorSpaceHorizontally_Text);
        public static string GuiEditorSpaceVertically => nameof(GuiEditorSpaceVertically);
        public static string GuiEditorSpaceVertically_Text => nameof(GuiEditorSpaceVertically_Text);
        public static string GuiEditorViewerMode => nameof(GuiEditorViewerMode);
        public static string GuiEditorViewerMode_Text => nameof(GuiEditorViewerMode_Text);
        public static string GuiEditor_Copy_Description => nameof(GuiEditor_Copy_Description);
        public static string GuiEditor_Delete_Description => nameof(GuiEditor_Delete_Description);
        public static string GuiEditor_GuiEditorAlignBottom_Description => nameof(GuiEditor_GuiEditorAlignBottom_Description);
        public static string GuiEditor_GuiEditorAlignHorizontalCenter_Description => nameof(GuiEditor_GuiEditorAlignHorizontalCenter_Description);
        public static string GuiEditor_GuiEditorAlignLeft_Description => nameof(GuiEditor_GuiEditorAlignLeft_Description);
        public static string GuiEditor_GuiEditorAlignRight_Description => nameof(GuiEditor_GuiEditorAlignRight_Description);
        public static string GuiEditor_GuiEditorAlignTop_Description => nameof(GuiEditor_GuiEditorAlignTop_Description);
        public static string GuiEditor_GuiEditorAlignVerticalCenter_Description => nameof(GuiEditor_GuiEditorAlignVerticalCenter_Description);
        public static string GuiEditor_GuiEditorApplyThemeAllPages_Description => nameof(GuiEditor_GuiEditorApplyThemeAllPages_Description);
        public static string GuiEditor_GuiEditorApplyThemeCurrentPage_Description => nameof(GuiEditor_GuiEditorApplyThemeCurrentPage_Description);
        public static string GuiEditor_GuiEditorApplyThemeSelectedControls_Description => nameof(GuiEditor_GuiEditorApplyThemeSelectedControls_Description);
        public static string GuiEditor_GuiEditorBringForward_Description => nameof(GuiEditor_GuiEditorBringForward_Description);
        public static string GuiEditor_GuiEditorBringToFront_Description => nameof(GuiEditor_GuiEditorBringToFront_Description);
        public static string GuiEditor_GuiEditorCreateTabPage_Description => nameof(GuiEditor_GuiEditorCreateTabPage_Description);
        public static string GuiEditor_GuiEditorCreateThemeTabPage_Description => nameof(GuiEditor_GuiEditorCreateThemeTabPage_Description);
        public static string GuiEditor_GuiEditorDistributeBottom_Description => nameof(GuiEditor_GuiEditorDistributeBottom_Description);
        public static string GuiEditor_GuiEditorDistributeHorizontalCenter_Description => nameof(GuiEditor_GuiEditorDistributeHorizontalCenter_Description);
        public static string GuiEditor_GuiEditorDistributeLeft_Description => nameof(GuiEditor_GuiEditorDistributeLeft_Description);
        public static string GuiEditor_GuiEditorDistributeRight_Description => nameof(GuiEditor_GuiEditorDistributeRight_Description);
        public static string GuiEditor_GuiEditorDistributeTop_Description => nameof(GuiEditor_GuiEditorDistributeTop_Description);
        public static string GuiEditor_GuiEditorDistributeVerticalCenter_Description => nameof(GuiEditor_GuiEditorDistributeVerticalCenter_Description);
        public static string GuiEditor_GuiEditorRunInBrowser_Description => nameof(GuiEditor_GuiEditorRunInBrowser_Description);
        public static string GuiEditor_GuiEditorSendBackward_Description => nameof(GuiEditor_GuiEditorSendBackward_Description);
        public static string GuiEditor_GuiEditorSendToBack_Description => nameof(GuiEditor_GuiEditorSendToBack_Description);
        public static string GuiEditor_GuiEditorSpaceHorizontally_Description => nameof(GuiEditor_GuiEditorSpaceHorizontally_Description);
        public static string GuiEditor_GuiEditorSpaceVertically_Description => nameof(GuiEditor_GuiEditorSpaceVertically_Description);
        public static string GuiEditor_GuiEditorViewerMode_Description => nameof(GuiEditor_GuiEditorViewerMode_Description);
        public static string GuiEditor_Paste_Description => nameof(GuiEditor_Paste_Description);
        public static string GuiEditor_Redo_Description => nameof(GuiEditor_Redo_Description);
        public static string GuiEditor_Undo_Description => nameof(GuiEditor_Undo_Description);
        public static string V => nameof(V);
        public static string Y => nameof(Y);
        public static string Z => nameof(Z);
    }
}
