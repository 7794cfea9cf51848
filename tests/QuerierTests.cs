/*
 * Checks that assigning Settings.LastUsed persists at once. A fresh Settings instance is changed,
 * and the settings XML in the user's application data folder is read back to find a value no
 * earlier run could have left.
 */
using System;
using System.IO;
using TORVIRIA.Data.ODBC.Querier.Internal;
using Xunit;

namespace Tests
{
    public class QuerierTests
    {
        [Fact]
        public void SettingsAreWrittenAtEachChange()
        {
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DALVALIA\\Querier\\settings.jbqs.xml";
            string used = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml.jbq");

            new Settings().LastUsed = used;

            Assert.Equal(used, TORVIRIA.IO.Xml.SerializeFromFile<Settings>(file).LastUsed);
        }
    }
}
