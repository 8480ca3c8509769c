/*
 * Two tests on a project from ProjectFileTests.MakeProject. One appends a key alias action to the
 * first button of the "Watch TV" page, copies the page with CreateCopy and checks the copy's
 * alias. The other deletes a button through the command manager, then submits a second delete that
 * names the deleted button again. It then checks that a later add raises exactly one "Added"
 * event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;
using Zentevik.Pronto.Editor;

namespace Editor.Tests
{
    /// <summary>
    /// A page copied as copy and paste copies it, and a delete of a stale selection that the page
    /// refuses, followed by further work on that page.
    /// </summary>
    public class PageCopyAndFailedDeleteTests
    {
        [Fact]
        public void CopiedPageKeepsTheKeyAliasHardKeyAndBehaviour()
        {
            Project project = ProjectFileTests.MakeProject("Watch TV");
            DataManager dataManager = project.DataManager;
            Page page = dataManager.GetActivities().Single(a => a.Name == "Watch TV").GetPage(0);
            Activity home = project.GetHomeActivity();
            KeyAliasAction alias = dataManager.CreateKeyAliasAction();
            alias.Activity = home;
            alias.HardKey = home.GetHardKeyFromID(KeyId.VolumeUp);
            alias.KeyAliasBehaviour = KeyAliasBehaviourType.PerformFakePress;
            ((ButtonItem)page.GetItems()[0]).ActionList.AddAction(alias);
            Assert.True(alias.Valid);

            Page copy = (Page)page.CreateCopy(dataManager);
            // Index 1, because MakeProject's jump action is at 0 and the alias was appended after
            // it.
            KeyAliasAction copied = (KeyAliasAction)((ButtonItem)copy.GetItems()[0]).ActionList.GetActions()[1];
            // Same, not Equal: the copy points at the home activity's own hard key object.
            Assert.Same(alias.HardKey, copied.HardKey);
            Assert.Equal(KeyAliasBehaviourType.PerformFakePress, copied.KeyAliasBehaviour);
            Assert.True(copied.Valid);
        }

        [Fact]
        public void RefusedDeleteOfAStaleSelectionLeavesThePageAnnouncingChanges()
        {
            Project project = ProjectFileTests.MakeProject("Watch TV");
            Page page = project.DataManager.GetActivities().Single(a => a.Name == "Watch TV").GetPage(0);
            ButtonItem first = (ButtonItem)page.GetItems()[0];
            ButtonItem second = project.CreateDefaultButton();
            page.AddItem(second);
            CommandManager commands = project.CommandManager;
            // This removes second, so the page is left holding first only.
            Assert.True(commands.SubmitCommand(this, new MultiSelectItemDeleteCommand(new Collection<Item> { second }, page)));

            // The selection still holds the deleted button, so the page refuses the delete.
            Assert.False(commands.SubmitCommand(this, new MultiSelectItemDeleteCommand(new Collection<Item> { first, second }, page)));

            List<string> events = new List<string>();
            // The handler is attached after the refused delete, so events records only what the
            // next add raises.
            page.ItemListChanged += (s, e) => events.Add(e.WhatChanged.ToString());
            page.AddItem(project.CreateDefaultButton());
            Assert.Equal(new[] { "Added" }, events);
        }
    }
}
