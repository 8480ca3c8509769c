/*
 * Scans every .cs file under the editor's src folder for GetString and GetObject calls with a
 * literal name on one of the resource-manager receivers in Lookup, and checks that the PEPResource
 * resources of the PEPResources assembly answer each one with a non-empty string or a non-null
 * object. A few sample lookups then check the value or kind of known entries.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace Setup.Tests
{
    public class PEPResourcesTests
    {
        // The editor's receivers of Program.RM, as its files name them.
        static readonly Regex Lookup = new Regex(
            @"(?:Program\.RM|\bRM|\brm|\bresourcemanager|\bresMan|\bres_man|\bresourceManager|\bresmgr|\bresManager)\s*\.\s*Get(String|Object)\s*\(\s*""([^""]*)""");

        [Fact]
        public void TheResourceManagerAnswersEveryNameTheEditorAsksFor()
        {
            var rm = new ResourceManager("PEPResources.PEPResource", Assembly.Load("PEPResources"));
            // Five levels up from the test output folder, then into 013_ZentevikProntoEditor/src;
            // GetFiles throws if that folder does not exist.
            string editor = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../013_ZentevikProntoEditor/src"));
            var asked = Directory.GetFiles(editor, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Lookup.Matches(File.ReadAllText(file)).Cast<Match>())
                .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value)
                .Distinct().ToList();
            // Without this floor, a path or pattern that matched nothing would leave the list
            // empty and Assert.Empty below would pass.
            Assert.True(asked.Count > 400);

            var unanswered = asked.Where(call =>
            {
                string name = call.Substring(call.IndexOf(' ') + 1);
                // Each entry reads "String name" or "Object name"; the kind picks the lookup, and
                // GetString returns null for a name with no resource, which counts like an empty
                // string.
                return call.StartsWith("String") ? string.IsNullOrEmpty(rm.GetString(name)) : rm.GetObject(name) == null;
            }).ToList();
            Assert.Empty(unanswered);

            Assert.Equal("ProntoServerPort", rm.GetString("DBServicePortName"));
            // DefaultButton_P must load as a Bitmap whose raw format is PNG.
            Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, ((Bitmap)rm.GetObject("DefaultButton_P")).RawFormat.Guid);
            Assert.IsType<Icon>(rm.GetObject("Editor"));
        }
    }
}
