/*
 * Declares the program's own WPF routed UI commands as static properties of one static class. Its
 * static constructor creates each command and hands it to CommandRegistry with a category and a
 * German label, and for many layout and patching commands an image file name. The constructor
 * first builds every RoutedUICommand with its display text, a name and MainCommands as owning
 * type. It then registers ten built-in ApplicationCommands, and finally the custom ones. Because
 * the class has an explicit static constructor, all of this runs once, on the first access to any
 * MainCommands member; until then CommandRegistry holds none of these entries, including the
 * built-in ones.
 */
using System.Windows.Input;

using Sympholight.KeyboardShortcutManager;

namespace Sympholight
{
    /// <summary>
    /// Each property holds one RoutedUICommand instance for the life of the process. A
    /// RoutedUICommand carries no execution logic of its own, only routing through the element
    /// tree, so what a command does is decided by whatever CommandBinding handles it.
    /// </summary>
    public static class MainCommands
    {
        #region public static RoutedUICommand (getter)

        //File
        public static RoutedUICommand ResetView { get; }
        /// <summary>
        /// Getter-only auto-properties like this one can be assigned only in the static
        /// constructor, so every command is fixed once created. A new command needs a property
        /// here, an assignment in the constructor and, to appear in CommandRegistry, a registration
        /// call there as well.
        /// </summary>
        public static RoutedUICommand ImportPatch { get; }
        public static RoutedUICommand ExportPatch { get; }
        /// <summary>
        /// Has a private setter where the other commands are getter-only, so code inside this class
        /// could reassign it; the instance passed to CommandRegistry is the one assigned in the
        /// static constructor.
        /// </summary>
        public static RoutedUICommand ExportProject { get; private set; }
        public static RoutedUICommand ConfigureBackup { get; }
        public static RoutedUICommand BackupReuploadShow { get; }
        public static RoutedUICommand BackupGiveControlBack { get; }
        public static RoutedUICommand BackupReset { get; }

        //Project
        public static RoutedUICommand OpenSettingsDialog { get; }
        /// <summary>
        /// The settings, bulk change and keyboard shortcut commands are registered under the
        /// category 'Projekt', matching this group, while the backup commands sit with the File
        /// group here but are registered under 'Backup'.
        /// </summary>
        public static RoutedUICommand OpenBulkChangeDialog { get; }
        public static RoutedUICommand ConfigureKeyboardShortcuts { get; }

        //Help
        public static RoutedUICommand ShowScriptingHelp { get; }
        /// <summary>
        /// These five are registered under 'Hilfe', next to the built-in ApplicationCommands.Help,
        /// which gets its own 'Hilfe öffnen' entry.
        /// </summary>
        public static RoutedUICommand ShowAboutDialog { get; }
        public static RoutedUICommand ShowWhatsNewDialog { get; }
        public static RoutedUICommand ShowLicenseOverviewWindow { get; }
        public static RoutedUICommand ShowFirstStepsDmxDialog { get; }

        //Layout
        public static RoutedUICommand LayoutAlignLeft { get; }
        /// <summary>
        /// All fourteen alignment, spacing and distribution commands are registered under
        /// 'Winkelsymbol', each with its own image file name.
        /// </summary>
        public static RoutedUICommand LayoutAlignRight { get; }
        public static RoutedUICommand LayoutAlignTop { get; }
        public static RoutedUICommand LayoutAlignBottom { get; }
        public static RoutedUICommand LayoutAlignHorizontalCenter { get; }
        public static RoutedUICommand LayoutAlignVerticalCenter { get; }
        public static RoutedUICommand LayoutSpaceHorizontally { get; }
        public static RoutedUICommand LayoutSpaceVertically { get; }
        public static RoutedUICommand LayoutDistributeLeft { get; }
        public static RoutedUICommand LayoutDistributeRight { get; }
        public static RoutedUICommand LayoutDistributeTop { get; }
        public static RoutedUICommand LayoutDistributeBottom { get; }
        public static RoutedUICommand LayoutDistributeHorizontalCenter { get; }
        public static RoutedUICommand LayoutDistributeVerticalCenter { get; }

        //Rigging
        public static RoutedUICommand CreateFixtureMatrix { get; }
        /// <summary>
        /// Of the three rigging commands, only CreateGroup is registered with an image file name.
        /// </summary>
        public static RoutedUICommand CreateGroup { get; }
        public static RoutedUICommand AddToGroup { get; }

        //PatchAddress
        public static RoutedUICommand PatchAddressRowwiseTopLeft { get; }
        /// <summary>
        /// Sixteen variants, one per combination of row-wise or column-wise order, plain or snake
        /// path, and four starting corners (2 × 2 × 4 = 16). Each combination is its own command
        /// rather than one command with a parameter.
        /// </summary>
        public static RoutedUICommand PatchAddressRowwiseTopRight { get; }
        public static RoutedUICommand PatchAddressRowwiseBottomLeft { get; }
        public static RoutedUICommand PatchAddressRowwiseBottomRight { get; }
        public static RoutedUICommand PatchAddressColumnwiseTopLeft { get; }
        public static RoutedUICommand PatchAddressColumnwiseTopRight { get; }
        public static RoutedUICommand PatchAddressColumnwiseBottomLeft { get; }
        public static RoutedUICommand PatchAddressColumnwiseBottomRight { get; }
        public static RoutedUICommand PatchAddressRowwiseSnakeTopLeft { get; }
        public static RoutedUICommand PatchAddressRowwiseSnakeTopRight { get; }
        public static RoutedUICommand PatchAddressRowwiseSnakeBottomLeft { get; }
        public static RoutedUICommand PatchAddressRowwiseSnakeBottomRight { get; }
        public static RoutedUICommand PatchAddressColumnwiseSnakeTopLeft { get; }
        public static RoutedUICommand PatchAddressColumnwiseSnakeTopRight { get; }
        public static RoutedUICommand PatchAddressColumnwiseSnakeBottomLeft { get; }
        public static RoutedUICommand PatchAddressColumnwiseSnakeBottomRight { get; }

        //RemovePatching
        public static RoutedUICommand RemovePatchingSelection { get; }
        /// <summary>
        /// All three are registered with the same image file name, UnpatchSelection.png.
        /// </summary>
        public static RoutedUICommand RemovePatchingLayout { get; }
        public static RoutedUICommand RemovePatchingAll { get; }

        //Layout
        public static RoutedUICommand LayoutAddImage { get; }
        /// <summary>
        /// The commands for adding an image, adding a label and removing an element form a group
        /// separate from the alignment commands above, but share the 'Winkelsymbol' registry
        /// category with them.
        /// </summary>
        public static RoutedUICommand LayoutAddLabel { get; }
        public static RoutedUICommand LayoutRemoveElement { get; }

        #endregion

        #region constructors

        /// <summary>
        /// Runs once, before the first use of any member, and must keep its two phases in order:
        /// every property is assigned first and only then registered, since a registration placed
        /// above its assignment would pass null. An exception thrown from here, for example by
        /// CommandRegistry, surfaces as a TypeInitializationException and leaves MainCommands
        /// unusable for the rest of the process.
        /// </summary>
        static MainCommands()
        {
            //File
            ResetView = new RoutedUICommand("Ansicht zurücksetzen", "ResetView_Command", typeof(MainCommands));
            // RoutedUICommand takes display text, command name and owner type. A WPF MenuItem
            // bound to the command without its own header shows this text.
            ImportPatch = new RoutedUICommand("Patch importieren", "ImportPatch_Command", typeof(MainCommands));
            ExportPatch = new RoutedUICommand("Patch exportieren", "ExportPatch_Command", typeof(MainCommands));
            ExportProject = new RoutedUICommand("Projekt exportieren", "ExportProject_Command", typeof(MainCommands));
            ConfigureBackup = new RoutedUICommand("Backup konfigurieren", "ConfigureBackup_Command", typeof(MainCommands));
            BackupReuploadShow = new RoutedUICommand("Show hochladen", "BackupReuploadShow_Command", typeof(MainCommands));
            BackupGiveControlBack = new RoutedUICommand("Steuerung übergeben", "BackupGiveControlBack_Command", typeof(MainCommands));
            BackupReset = new RoutedUICommand("Backupsteuerung zurücksetzen", "BackupReset_Command", typeof(MainCommands));

            //Project
            OpenSettingsDialog = new RoutedUICommand("Einstellungen", "OpenSettingsDialog_Command", typeof(MainCommands));
            OpenBulkChangeDialog = new RoutedUICommand("Massenänderung durchführen", "OpenBulkChangeDialog_Command", typeof(MainCommands));
            ConfigureKeyboardShortcuts = new RoutedUICommand("Tastenkombinationen konfigurieren", "ConfigureKeyboardShortcuts_Command", typeof(MainCommands));

            //Help
            ShowScriptingHelp = new RoutedUICommand("Skripting online nachschlagen", "ShowScriptingHelp_Command", typeof(MainCommands));
            ShowAboutDialog = new RoutedUICommand("Über Sympholight", "ShowAboutDialog_Command", typeof(MainCommands));
            ShowWhatsNewDialog = new RoutedUICommand("Neuigkeiten", "ShowWhatsNewDialog_Command", typeof(MainCommands));
            ShowLicenseOverviewWindow = new RoutedUICommand("Lizenzübersicht", "ShowLicenseOverviewWindow_Command", typeof(MainCommands));
            ShowFirstStepsDmxDialog = new RoutedUICommand("Erste Schritte mit DMX", "ShowFirstStepsDmxDialog_Command", typeof(MainCommands));

            //Layout
            LayoutAlignLeft = new RoutedUICommand("An linkem Rand ausrichten", "Layout_Align_Left_Command", typeof(MainCommands));
            // Names in the layout and patching groups separate their parts with underscores, e.g.
            // Layout_Align_Right_Command, while the File group uses forms like ResetView_Command.
            // C# code refers to the property, not to this string.
            LayoutAlignRight = new RoutedUICommand("An rechtem Rand ausrichten", "Layout_Align_Right_Command", typeof(MainCommands));
            LayoutAlignTop = new RoutedUICommand("An oberem Rand ausrichten", "Layout_Align_Top_Command", typeof(MainCommands));
            LayoutAlignBottom = new RoutedUICommand("An unterem Rand ausrichten", "Layout_Align_Bottom_Command", typeof(MainCommands));
            LayoutAlignHorizontalCenter = new RoutedUICommand("Am horizontalen Zentrum ausrichten", "Layout_Align_HorizontalCenter_Command", typeof(MainCommands));
            LayoutAlignVerticalCenter = new RoutedUICommand("Am vertikalen Zentrum ausrichten", "Layout_Align_VerticalCenter_Command", typeof(MainCommands));
            LayoutSpaceHorizontally = new RoutedUICommand("Horizontaler Abstand", "Layout_Space_Horizontally_Command", typeof(MainCommands));
            LayoutSpaceVertically = new RoutedUICommand("Vertikaler Abstand", "Layout_Space_Vertically_Command", typeof(MainCommands));
            LayoutDistributeLeft = new RoutedUICommand("Links verteilen", "Layout_Distribute_Left_Command", typeof(MainCommands));
            LayoutDistributeRight = new RoutedUICommand("Rechts verteilen", "Layout_Distribute_Right_Command", typeof(MainCommands));
            LayoutDistributeTop = new RoutedUICommand("Oben verteilen", "Layout_Distribute_Top_Command", typeof(MainCommands));
            LayoutDistributeBottom = new RoutedUICommand("Unten verteilen", "Layout_Distribute_Bottom_Command", typeof(MainCommands));
            LayoutDistributeHorizontalCenter = new RoutedUICommand("An horizontalem Zentrum verteilen", "Layout_Distribute_HorizontalCenter_Command", typeof(MainCommands));
            LayoutDistributeVerticalCenter = new RoutedUICommand("An vertikalem Zentrum verteilen", "Layout_Distribute_VerticalCenter_Command", typeof(MainCommands));

            //Rigging
            CreateFixtureMatrix = new RoutedUICommand("Fixturematrix erstellen", "CreateFixtureMatrix_Command", typeof(MainCommands));
            CreateGroup = new RoutedUICommand("Gruppe erstellen", "CreateGroup_Command", typeof(MainCommands));
            AddToGroup = new RoutedUICommand("Zu Gruppe hinzufügen", "AddToGroup_Command", typeof(MainCommands));

            //PatchAddress
            PatchAddressRowwiseTopLeft = new RoutedUICommand("Zeilenweise links oben", "PatchAddress_Rowwise_TopLeft_Command", typeof(MainCommands));
            PatchAddressRowwiseTopRight = new RoutedUICommand("Zeilenweise rechts oben", "PatchAddress_Rowwise_TopRight_Command", typeof(MainCommands));
            PatchAddressRowwiseBottomLeft = new RoutedUICommand("Zeilenweise links unten", "PatchAddress_Rowwise_BottomLeft_Command", typeof(MainCommands));
            PatchAddressRowwiseBottomRight = new RoutedUICommand("Zeilenweise rechts unten", "PatchAddress_Rowwise_BottomRight_Command", typeof(MainCommands));
            PatchAddressColumnwiseTopLeft = new RoutedUICommand("Spaltenweise links oben", "PatchAddress_Columnwise_TopLeft_Command", typeof(MainCommands));
            PatchAddressColumnwiseTopRight = new RoutedUICommand("Spaltenweise rechts oben", "PatchAddress_Columnwise_TopRight_Command", typeof(MainCommands));
            PatchAddressColumnwiseBottomLeft = new RoutedUICommand("Spaltenweise links unten", "PatchAddress_Columnwise_BottomLeft_Command", typeof(MainCommands));
            PatchAddressColumnwiseBottomRight = new RoutedUICommand("Spaltenweise rechts unten", "PatchAddress_Columnwise_BottomRight_Command", typeof(MainCommands));
            // Snake variants repeat the plain variant's text with '(serpentinenförmig)' appended,
            // while their registry labels use 'Linkswendend' instead.
            PatchAddressRowwiseSnakeTopLeft = new RoutedUICommand("Zeilenweise links oben (serpentinenförmig)", "PatchAddress_Rowwise_Snake_TopLeft_Command", typeof(MainCommands));
            PatchAddressRowwiseSnakeTopRight = new RoutedUICommand("Zeilenweise rechts oben (serpentinenförmig)", "PatchAddress_Rowwise_Snake_TopRight_Command", typeof(MainCommands));
            PatchAddressRowwiseSnakeBottomLeft = new RoutedUICommand("Zeilenweise links unten (serpentinenförmig)", "PatchAddress_Rowwise_Snake_BottomLeft_Command", typeof(MainCommands));
            PatchAddressRowwiseSnakeBottomRight = new RoutedUICommand("Zeilenweise rechts unten (serpentinenförmig)", "PatchAddress_Rowwise_Snake_BottomRight_Command", typeof(MainCommands));
            PatchAddressColumnwiseSnakeTopLeft = new RoutedUICommand("Spaltenweise links oben (serpentinenförmig)", "PatchAddress_Columnwise_Snake_TopLeft_Command", typeof(MainCommands));
            PatchAddressColumnwiseSnakeTopRight = new RoutedUICommand("Spaltenweise rechts oben (serpentinenförmig)", "PatchAddress_Columnwise_Snake_TopRight_Command", typeof(MainCommands));
            PatchAddressColumnwiseSnakeBottomLeft = new RoutedUICommand("Spaltenweise links unten (serpentinenförmig)", "PatchAddress_Columnwise_Snake_BottomLeft_Command", typeof(MainCommands));
            PatchAddressColumnwiseSnakeBottomRight = new RoutedUICommand("Spaltenweise rechts unten (serpentinenförmig)", "PatchAddress_Columnwise_Snake_BottomRight_Command", typeof(MainCommands));

            //RemovePatching
            RemovePatchingSelection = new RoutedUICommand("Patch der Selektion entfernen", "RemovePatching_Selection_Command", typeof(MainCommands));
            RemovePatchingLayout = new RoutedUICommand("Patch des Layouts entfernen", "RemovePatching_Layout_Command", typeof(MainCommands));
            RemovePatchingAll = new RoutedUICommand("Alle Patches entfernen", "RemovePatching_All_Command", typeof(MainCommands));

            //Layout
            LayoutAddImage = new RoutedUICommand("Bild einfügen…", "Layout_Add_Image_Command", typeof(MainCommands));
            LayoutAddLabel = new RoutedUICommand("Beschriftung hinzufügen", "Layout_Add_Label_Command", typeof(MainCommands));
            LayoutRemoveElement = new RoutedUICommand("Element entfernen", "Layout_Remove_Element_Command", typeof(MainCommands));

            // Built-in ApplicationCommands are registered with a fourth string in a
            // Category_Action_Command style. The custom commands further down pass either nothing
            // or a .png file name in that position, so which parameter it fills depends on
            // CommandRegistry's overloads.
            CommandRegistry.RegisterCommand("Datei", "Neu", ApplicationCommands.New, "File_New_Command");
            CommandRegistry.RegisterCommand("Datei", "Öffnen", ApplicationCommands.Open, "File_Open_Command");
            CommandRegistry.RegisterCommand("Datei", "Speichern", ApplicationCommands.Save, "File_Save_Command");
            CommandRegistry.RegisterCommand("Datei", "Speichern unter", ApplicationCommands.SaveAs, "File_SaveAs_Command");
            CommandRegistry.RegisterCommand("Bearbeiten", "Rückgängig", ApplicationCommands.Undo, "Edit_Undo_Command");
            CommandRegistry.RegisterCommand("Bearbeiten", "Wiederholen", ApplicationCommands.Redo, "Edit_Redo_Command");
            CommandRegistry.RegisterCommand("Hilfe", "Hilfe öffnen", ApplicationCommands.Help, "Help_Open_Command");
            // Delete is filed under 'Allgemein', whereas Copy and Paste use 'Bearbeiten'.
            CommandRegistry.RegisterCommand("Allgemein", "Löschen", ApplicationCommands.Delete, "Edit_Delete_Command");
            CommandRegistry.RegisterCommand("Bearbeiten", "Kopieren", ApplicationCommands.Copy, "Edit_Copy_Command");
            CommandRegistry.RegisterCommand("Bearbeiten", "Einfügen", ApplicationCommands.Paste, "Edit_Paste_Command");
            // Each custom property is read at the moment of the call, so all of them must already
            // be assigned above. The label argument is written separately from the command's Text,
            // so changing one does not change the other.
            CommandRegistry.RegisterCommand("Datei", "Ansicht zurücksetzen", ResetView);
            CommandRegistry.RegisterCommand("Datei", "Patch importieren", ImportPatch);
            CommandRegistry.RegisterCommand("Datei", "Patch exportieren", ExportPatch);
            CommandRegistry.RegisterCommand("Datei", "Projekt exportieren", ExportProject);
            // The four backup commands are grouped under 'Backup', although their properties sit
            // with the File commands.
            CommandRegistry.RegisterCommand("Backup", "Backup konfigurieren", ConfigureBackup);
            CommandRegistry.RegisterCommand("Backup", "Show hochladen", BackupReuploadShow);
            CommandRegistry.RegisterCommand("Backup", "Steuerung übergeben", BackupGiveControlBack);
            CommandRegistry.RegisterCommand("Backup", "Backupsteuerung zurücksetzen", BackupReset);
            CommandRegistry.RegisterCommand("Projekt", "Einstellungen", OpenSettingsDialog);
            CommandRegistry.RegisterCommand("Projekt", "Massenänderung durchführen", OpenBulkChangeDialog);
            CommandRegistry.RegisterCommand("Projekt", "Tastenkombinationen konfigurieren", ConfigureKeyboardShortcuts);
            CommandRegistry.RegisterCommand("Hilfe", "Skripting online nachschlagen", ShowScriptingHelp);
            CommandRegistry.RegisterCommand("Hilfe", "Über Sympholight", ShowAboutDialog);
            CommandRegistry.RegisterCommand("Hilfe", "Neuigkeiten", ShowWhatsNewDialog);
            CommandRegistry.RegisterCommand("Hilfe", "Lizenzübersicht", ShowLicenseOverviewWindow);
            CommandRegistry.RegisterCommand("Hilfe", "Erste Schritte mit DMX", ShowFirstStepsDmxDialog);
            // Alignment, spacing and distribution entries pass an image file name as the last
            // argument, e.g. AlignLeft.png for LayoutAlignLeft.
            CommandRegistry.RegisterCommand("Winkelsymbol", "An linkem Rand ausrichten", LayoutAlignLeft, "AlignLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "An rechtem Rand ausrichten", LayoutAlignRight, "AlignRight.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "An oberem Rand ausrichten", LayoutAlignTop, "AlignTop.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "An unterem Rand ausrichten", LayoutAlignBottom, "AlignBottom.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Am horizontalen Zentrum ausrichten", LayoutAlignHorizontalCenter, "HorizontalsAlign.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Am vertikalen Zentrum ausrichten", LayoutAlignVerticalCenter, "VerticalAlign.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Horizontaler Abstand", LayoutSpaceHorizontally, "SpaceHorizontally.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Vertikaler Abstand", LayoutSpaceVertically, "SpaceVertically.png");
            // For the left and right distribute commands, the label argument is the same string as
            // the command's Name, not a German label like those of the neighbouring entries.
            CommandRegistry.RegisterCommand("Winkelsymbol", "Layout_Distribute_Left_Command", LayoutDistributeLeft, "LeftDistribute.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Layout_Distribute_Right_Command", LayoutDistributeRight, "RightDistribute.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Oben verteilen", LayoutDistributeTop, "TopDistribute.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Unten verteilen", LayoutDistributeBottom, "BottomDistribute.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "An horizontalem Zentrum verteilen", LayoutDistributeHorizontalCenter, "HorizontalDistribute.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "An vertikalem Zentrum verteilen", LayoutDistributeVerticalCenter, "VerticalDistribute.png");
            // CreateFixtureMatrix and AddToGroup are registered without an image file name,
            // CreateGroup with one.
            CommandRegistry.RegisterCommand("Winkelsymbol", "Fixturematrix erstellen", CreateFixtureMatrix);
            CommandRegistry.RegisterCommand("Winkelsymbol", "Gruppe erstellen", CreateGroup, "CreateGroupFromSelection.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Zu Gruppe hinzufügen", AddToGroup);
            // These labels put the corner first ('Links oben Zeilenweise'), while the command Text
            // puts the order first ('Zeilenweise links oben'). All four row-wise corners pass the
            // same image file name, as do the corners of each of the column-wise, row-wise snake
            // and column-wise snake sets.
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links oben Zeilenweise", PatchAddressRowwiseTopLeft, "AddressRowwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts oben Zeilenweise", PatchAddressRowwiseTopRight, "AddressRowwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links unten Zeilenweise", PatchAddressRowwiseBottomLeft, "AddressRowwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts unten Zeilenweise", PatchAddressRowwiseBottomRight, "AddressRowwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links oben Spaltenweise", PatchAddressColumnwiseTopLeft, "AddressColumnwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts oben Spaltenweise", PatchAddressColumnwiseTopRight, "AddressColumnwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links unten Spaltenweise", PatchAddressColumnwiseBottomLeft, "AddressColumnwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts unten Spaltenweise", PatchAddressColumnwiseBottomRight, "AddressColumnwiseTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links oben Linkswendend", PatchAddressRowwiseSnakeTopLeft, "AddressRowwiseSnakeTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts oben Linkswendend", PatchAddressRowwiseSnakeTopRight, "AddressRowwiseSnakeTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links unten Linkswendend", PatchAddressRowwiseSnakeBottomLeft, "AddressRowwiseSnakeTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts unten Linkswendend", PatchAddressRowwiseSnakeBottomRight, "AddressRowwiseSnakeTopLeft.png");
            // Column-wise snake labels join 'Spaltenweise' and 'Linkswendend' into one word, while
            // the row-wise snake labels carry only 'Linkswendend'.
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links oben SpaltenweiseLinkswendend", PatchAddressColumnwiseSnakeTopLeft, "AddressColumnwiseSnakeTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts oben SpaltenweiseLinkswendend", PatchAddressColumnwiseSnakeTopRight, "AddressColumnwiseSnakeTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Links unten SpaltenweiseLinkswendend", PatchAddressColumnwiseSnakeBottomLeft, "AddressColumnwiseSnakeTopLeft.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Rechts unten SpaltenweiseLinkswendend", PatchAddressColumnwiseSnakeBottomRight, "AddressColumnwiseSnakeTopLeft.png");
            // The three remove-patching entries share UnpatchSelection.png and use labels that
            // differ from their command Text, e.g. 'Patch von Markierung entfernen' against 'Patch
            // der Selektion entfernen'.
            CommandRegistry.RegisterCommand("Winkelsymbol", "Patch von Markierung entfernen", RemovePatchingSelection, "UnpatchSelection.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Patch der Ebene entfernen", RemovePatchingLayout, "UnpatchSelection.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Patch des Einzelbilds entfernen", RemovePatchingAll, "UnpatchSelection.png");
            // The last three registrations cover the element commands of the second layout group,
            // each with its own image file name.
            CommandRegistry.RegisterCommand("Winkelsymbol", "Bild einfügen", LayoutAddImage, "LayoutAddImg.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Beschriftung hinzufügen", LayoutAddLabel, "LayoutLabel.png");
            CommandRegistry.RegisterCommand("Winkelsymbol", "Element entfernen", LayoutRemoveElement, "RemoveElement.png");
        }
        #endregion
    }
}
