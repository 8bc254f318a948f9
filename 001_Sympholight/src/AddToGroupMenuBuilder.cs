/*
 * Keeps a ribbon menu listing one "add to group" button per non-wildcard group of the layout
 * editor's current layout. Initialize stores the editor and menu and subscribes to layout
 * switches, but doesn't build the menu itself. The menu is rebuilt when the layout changes, when
 * its group list changes or when a group is renamed. On a layout switch, every handler moves from
 * the old layout and its groups to the new one.
 */
using System;
using Sympholight.Common.ActiproEnhancements;
using Sympholight.Editor;
using Torverex.Devices.Arrangement;
using Torverex.Base.Utils;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Collections.Specialized;

namespace Sympholight
{
    public class AddToGroupMenuBuilder
    {
        private LayoutEditor layoutEditor;
        private Menu menu;
        /// <summary>
        /// The layout whose events are currently subscribed, kept so the handlers can be detached
        /// when the editor switches layouts.
        /// </summary>
        private Layout currentLayout;

        internal void Initialize(LayoutEditor layoutEditor, Menu menu)
        {
            this.layoutEditor = layoutEditor;
            this.menu = menu;

            this.layoutEditor.CurrentLayoutChanged += OnLayoutEditorLayoutChanged;
            if (this.layoutEditor.CurrentLayout != null)
            {
                currentLayout = this.layoutEditor.CurrentLayout;
                currentLayout.LayoutGroupsListChanged += OnGroupsListChanged;
                InitGroupNameChangedHandling();
            }
        }

        /// <summary>
        /// Detaching from every group and then reattaching leaves each group with one NameChanged
        /// subscription; only reattaching would stack a second handler on groups already
        /// subscribed.
        /// </summary>
        private void OnGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RemoveGroupNameChangedHandling();
            BuildMenu();
            InitGroupNameChangedHandling();
        }

        private void InitGroupNameChangedHandling()
        {
            foreach (LayoutGroup layoutGroup in currentLayout.Groups)
            {
                // Wildcard groups are skipped here as in BuildMenu, so they neither appear in the
                // menu nor trigger rebuilds.
                if (!layoutGroup.IsWildcardGroup)
                    layoutGroup.NameChanged += OnGroupNameChanged;
            }
        }

        private void RemoveGroupNameChangedHandling()
        {
            foreach (LayoutGroup layoutGroup in currentLayout.Groups)
            {
                if (!layoutGroup.IsWildcardGroup)
                    layoutGroup.NameChanged -= OnGroupNameChanged;
            }
        }

        private void OnGroupNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            BuildMenu();
        }

        private void BuildMenu()
        {
            menu.Items.Clear();
            foreach (LayoutGroup layoutGroup in currentLayout.Groups)
            {
                if (!layoutGroup.IsWildcardGroup)
                {
                    // The group itself is the command parameter, so the AddToGroup command knows
                    // its target without looking it up by name.
                    ExtendedMenuButton item = new ExtendedMenuButton()
                    {
                        Label = MainCommands.AddToGroup.Text + " " + layoutGroup.Name,
                        Command = MainCommands.AddToGroup,
                        CommandParameter = layoutGroup,
                        ToolTip = MainCommands.AddToGroup.Text
                    };

                    menu.Items.Add(item);
                }
            }

            // With no named groups, a single entry with a null parameter stands in for the main
            // group.
            if (menu.Items.Count == 0)
            {
                ExtendedMenuButton item = new ExtendedMenuButton()
                {
                    Label = "<" + Torverex.Sympholight.Resources.Strings.MainWindow.MainGroupEntry + ">",
                    Command = MainCommands.AddToGroup,
                    CommandParameter = null
                };

                menu.Items.Add(item);
            }
        }

        private void OnLayoutEditorLayoutChanged(object sender, EventArgs e)
        {
            // The old layout is detached before the field is replaced, because afterwards it can
            // no longer be reached.
            if (currentLayout != null)
            {
                currentLayout.LayoutGroupsListChanged -= OnGroupsListChanged;
                RemoveGroupNameChangedHandling();
            }
            currentLayout = layoutEditor.CurrentLayout;
            if (currentLayout != null)
            {
                currentLayout.LayoutGroupsListChanged += OnGroupsListChanged;
                InitGroupNameChangedHandling();
                BuildMenu();
            }
        }
    }
}
