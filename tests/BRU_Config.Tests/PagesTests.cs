using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BRU_Config.Tests
{
    public class PagesTests
    {
        /// <summary>
        /// Every page and image that the code loads by a pack URI, as the code writes it, is in
        /// Welreren.g.resources under the key WPF looks it up by: the path in the assembly,
        /// escaped and lower-cased, a page as .baml.
        /// </summary>
        [Fact]
        public void ResourcesTheCodeLoadsAreInTheAssembly()
        {
            string[] uris =
            {
                "/Welreren;component/app.xaml",
                "MainWindow.xaml",
                "/Welreren;component/mainwindow.xaml",
                "/Welreren;component/dialogs/loading.xaml",
                "/Welreren;component/datacontrols/one_record.xaml",
                "/Resources/ReleComments.xaml",
                "/Welreren;component/Images/Замок зубр 2 open.png",
                "/Welreren;component/Images/Замок зубр 2.png",
                "/Welreren;component/Images/Шлем пожарного.jpg",
                "/Welreren;component/Images/Фуражка охранника.jpg",
                "/Welreren;component/Images/Вопрос.jpg",
            };
            var keys = ProgramFiles.ResourceKeys();

            foreach (string uri in uris)
            {
                string path = uri.Replace("/Welreren;component", "");
                if (path.EndsWith(".xaml")) path = path.Substring(0, path.Length - 5) + ".baml";
                string key = new Uri(new Uri("http://program/"), path).AbsolutePath.TrimStart('/').ToLowerInvariant();
                Assert.True(keys.Contains(key), uri + " is not in Welreren.g.resources as " + key);
            }
        }

        /// <summary>
        /// The committed generated halves stand in for what the markup compiler writes from the
        /// XAML, so both must load the same BAML and connect the same ids to the same fields and
        /// handlers.
        /// </summary>
        [Theory]
        [InlineData("App.g.cs", "App.g.cs")]
        [InlineData("MainWindow.g.cs", "MainWindow.g.cs")]
        [InlineData("Dialogs/Loading.g.i.cs", "Dialogs/Loading.g.cs")]
        [InlineData("DataControls/One_record.g.cs", "DataControls/One_record.g.cs")]
        public void CommittedPageClassMatchesItsXaml(string committed, string generated)
        {
            Assert.Equal(Connections(File.ReadAllText(ProgramFiles.Intermediate(generated))),
                         Connections(File.ReadAllText(ProgramFiles.Source(committed))));
        }

        /// <summary>
        /// What a page class ties to its XAML: the URIs it loads, whether it has _CreateDelegate,
        /// and for each connection id of Connect the field it sets and the handlers it adds.
        /// </summary>
        static List<string> Connections(string code)
        {
            var found = new List<string>();
            foreach (Match m in Regex.Matches(code, @"(resourceLocater|StartupUri) = new System\.Uri\(""([^""]*)"""))
                found.Add(m.Groups[1].Value + " " + m.Groups[2].Value);
            found.Add("_CreateDelegate " + code.Contains("_CreateDelegate("));

            int connect = code.IndexOf("IComponentConnector.Connect(", StringComparison.Ordinal);
            if (connect < 0) return found;
            foreach (Match c in Regex.Matches(code.Substring(connect), @"case (\d+):(.*?)return;", RegexOptions.Singleline))
            {
                var parts = new List<string> { c.Groups[1].Value };
                foreach (Match a in Regex.Matches(c.Groups[2].Value, @"this\.(\w+) = \(\(([\w.]+)\)\(target\)\)|\.(\w+) \+= new [\w.]+\(this\.(\w+)\)"))
                    parts.Add(a.Groups[1].Success ? a.Groups[1].Value + ":" + a.Groups[2].Value : a.Groups[3].Value + "=" + a.Groups[4].Value);
                found.Add(string.Join(" ", parts));
            }
            return found;
        }
    }
}
