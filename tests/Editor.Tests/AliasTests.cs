using System.Collections.Generic;
using Xunit;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// The element's notification switch under the names the model classes give it: a command that
    /// suppresses notifications around its changes sends only its own notice.
    /// </summary>
    public class AliasTests
    {
        [Fact]
        public void ExtenderSettingsCommandSendsOnlyItsOwnNotice()
        {
            DataManager dataManager = new DataManager();
            Extender extender = dataManager.CreateExtender();
            List<object> initiators = new List<object>();
            extender.ExtenderAttributeChanged += (s, e) => initiators.Add(e.Initiator);
            // An earlier notice has gone out, so the extender's events are on.
            extender.Notify(new ExtenderAttributeChangeEventArgs(ExtenderAttributeChangeEventArgs.ChangeFlags.Model));
            initiators.Clear();

            new CommandManager().SubmitCommand(this, new ExtenderPropertyCommand(extender, ExtenderModel.Advanced, true, "10.0.0.2"));

            Assert.Equal(new object[] { this }, initiators);
        }
    }
}
