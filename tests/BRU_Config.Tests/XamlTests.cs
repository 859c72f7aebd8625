using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BRU_Config.Tests
{
    public class XamlTests
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace Wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        static XElement Root(string file)
        {
            return XDocument.Load(ProgramFiles.Source(file)).Root;
        }

        static XElement Named(string file, string name)
        {
            return Root(file).Descendants().Single(e => (string)e.Attribute(X + "Name") == name);
        }

        /// <summary>
        /// What the code-behind indexes, sums, compares or waits for in the markup.
        /// </summary>
        [Fact]
        public void XamlHoldsWhatTheCodeUses()
        {
            // One_record.InEditComment hides the label through grid1.ColumnDefinitions[0].
            Assert.Equal(2, Named("Controls/editcomment.xaml", "grid1").Descendants(Wpf + "ColumnDefinition").Count());

            // Razdel.AddRele and ReleDeleteClicked size ReleGrid.RowDefinitions[1] to the relay rows.
            var releGrid = Named("Controls/BRUTree.xaml", "ReleGrid");
            Assert.Equal(2, releGrid.Descendants(Wpf + "RowDefinition").Count());
            Assert.Equal("1", (string)Named("Controls/BRUTree.xaml", "triggerStack").Attribute("Grid.Row"));

            // Razdel adds up the rows' Height into a GridLength, which NaN breaks.
            Assert.True(double.Parse((string)Root("Controls/PlumElement.xaml").Attribute("Height")) > 0);
            Assert.True(double.Parse((string)Root("Controls/TrigerEdit.xaml").Attribute("Height")) > 0);

            // Razdel.SimulateClicked starts only while the label reads "Симулировать".
            Assert.Equal("Симулировать", (string)Named("Controls/PlumElement.xaml", "labelSimulate").Attribute("Content"));

            // Handlers that only the markup wires.
            Assert.Equal("NewRazdelSelected", (string)Named("BRU.xaml", "razdelStack1").Attribute("NewRazdelSelected"));
            foreach (string file in new[] { "Controls/PlumElement.xaml", "Controls/TrigerEdit.xaml", "DataControls/One_record.xaml" })
                Assert.Equal("editComment_LostFocus", (string)Named(file, "editComment").Attribute("LostFocus"));

            // RazdelStack.ТекущийРаздел and Razdel.AddRele scroll sections, loops and relays into view.
            foreach (var panel in new[] { Named("Controls/RazdelStack.xaml", "ZONES"), Named("Controls/BRUTree.xaml", "BruTreestack") })
            {
                Assert.Equal(Wpf + "ScrollViewer", panel.Parent.Name);
                Assert.Equal("Auto", (string)panel.Parent.Attribute("VerticalScrollBarVisibility"));
            }

            // LCommen follows editComment in the same cell; a click into the open editor must not reach the label.
            Assert.True((int?)Named("DataControls/One_record.xaml", "editComment").Attribute("Panel.ZIndex") > ((int?)Named("DataControls/One_record.xaml", "LCommen").Attribute("Panel.ZIndex") ?? 0));

            // DeviceProgramm reports one step per row, rows 0..24.
            Assert.Equal("25", (string)Named("Dialogs/DeviceProgramm.xaml", "myProgressBar").Attribute("Maximum"));
        }
    }
}
