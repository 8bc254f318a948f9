using System;
using SympholightCore.Scripting.Model;
using Torverex.Contracts.Internal.EventArgs;
using Xunit;

namespace Sympholight.Tests.ScriptManagement
{
    /// <summary>
    /// A show's scripts are cleared before a show is made or opened; the script window's tree
    /// drops the old scripts and adds the new ones of that change.
    /// </summary>
    public class ScriptModelTests
    {
        [Fact]
        public void ClearingReportsTheOldScriptsAndAnEmptyNewList()
        {
            var model = new ScriptModel();
            var script = model.AddScript(Guid.NewGuid(), "public class Blink { public static void Run() { } }");
            ListChangedEventArgs<Script> change = null;
            model.ScriptListChanged += (s, e) => change = e;

            model.Clear();

            Assert.Equal(ListAction.Reset, change.Action);
            Assert.Equal(new[] { script }, change.OldItems);
            Assert.Empty(change.NewItems);
        }

        /// <summary>
        /// A script whose first line is a comment still names its class (the script block offers
        /// the classes named this way).
        /// </summary>
        [Fact]
        public void ALineCommentHidesOnlyItsOwnLine()
        {
            var model = new ScriptModel();
            var script = model.AddScript(Guid.NewGuid(), "// Blinks the stage lights\npublic class Blink { public static void Run() { } }");

            Assert.Equal(new[] { "Blink" }, script.ClassNames);
        }
    }
}
