/*
 * Tests drive three settings editors, for database connection, communication interfaces and
 * scheduled tasks, each view model reading and writing its own JSON file in the per-test folder.
 * Each test edits through the model, then cancels or saves, and then builds a new model on the
 * same file to check what was actually persisted. TestSupport supplies the answer to the restart
 * question and records the messages shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.CommunicationInterfaces;
using LORRIVEX.Framework.UI.ViewModels.Helpers;
using LORRIVEX.Framework.UI.ViewModels.Settings;
using LORRIVEX.Framework.UI.ViewModels.Tasks;
using Xunit;

namespace LORRIVEX.Framework.Tests
{
    /// <summary>
    /// DatabaseSettingsView, InterfacesView and TaskListControl through their view models.
    /// </summary>
    public class SettingsEditorsTests : IDisposable
    {
        private readonly TestSupport _support = new TestSupport();

        public void Dispose()
        {
            _support.Dispose();
        }

        [Fact]
        public async Task DatabaseSettingsAreSavedCancelledAndRestartOnlyOnYes()
        {
            var restarts = 0;
            Action restart = () => restarts++;
            // The restart event is static, so the handler is removed in finally to stop it
            // counting restarts raised by other tests.
            ApplicationHelper.ApplicationRestartEvent += restart;
            try
            {
                var model = new DatabaseSettingsViewModel(_support.PathOf("database.json"));
                model.Server = "db.local";
                model.Port = 5432;
                model.Database = "lorrivex";
                model.UserName = "app";
                // Answering No still saves the settings and shows the restart question once, but
                // raises no restart.
                _support.Answer = MessageResult.No;
                await model.SaveAsync();
                Assert.Equal(new[] { LocalizableStrings.settings_restartnow }, _support.Messages);
                Assert.Equal(0, restarts);

                model.Server = "changed";
                // Cancel restores the last saved values, so the server returns to the saved name.
                model.Cancel();
                Assert.Equal(("db.local", 5432), (model.Server, model.Port));
                var reread = new DatabaseSettingsViewModel(_support.PathOf("database.json"));
                Assert.Equal(("db.local", 5432, "lorrivex", "app"), (reread.Server, reread.Port, reread.Database, reread.UserName));

                _support.Answer = MessageResult.Yes;
                // The reread model saves the same values again; answering Yes fires the restart
                // event once.
                await reread.SaveAsync();
                Assert.Equal(1, restarts);
            }
            finally
            {
                ApplicationHelper.ApplicationRestartEvent -= restart;
            }
        }

        [Fact]
        public void CommunicationConfigurationsAreSavedCancelledAndTrackedAsModified()
        {
            File.WriteAllText(_support.PathOf("interfaces.json"), "[{\"Name\":\"Scanner\",\"Enabled\":true,\"Address\":\"localhost\",\"Port\":4000},{\"Name\":\"Printer\",\"Enabled\":false,\"Address\":\"localhost\",\"Port\":9100}]");
            var model = new CommunicationConfigurationListViewModel(_support.PathOf("interfaces.json"));
            Assert.False(model.IsModified);

            model.SelectedConfiguration = model.Configurations[0];
            model.SelectedConfiguration.Port = 4001;
            Assert.True(model.IsModified);
            // Cancelling the one edited configuration restores its port and clears IsModified.
            model.Cancel(model.SelectedConfiguration);
            Assert.Equal(4000, model.Configurations[0].Port);
            Assert.False(model.IsModified);

            var changes = new List<string>();
            model.SelectedConfiguration.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            model.SelectedConfiguration.Name = "Scanner 2";
            model.SelectedConfiguration.Port = 4002;
            // Save writes only the given configuration: the second one's Enabled, changed
            // afterwards, is still false in a fresh read, and IsModified stays true until SaveAll.
            model.Save(model.SelectedConfiguration);
            // PropertyChanged fires once per property set, in the order they were set.
            Assert.Equal(new[] { "Name", "Port" }, changes);
            model.Configurations[1].Enabled = true;
            Assert.True(model.IsModified);
            Assert.Equal(4002, new CommunicationConfigurationListViewModel(_support.PathOf("interfaces.json")).Configurations[0].Port);
            Assert.False(new CommunicationConfigurationListViewModel(_support.PathOf("interfaces.json")).Configurations[1].Enabled);

            model.SaveAll();
            Assert.False(model.IsModified);
            Assert.True(new CommunicationConfigurationListViewModel(_support.PathOf("interfaces.json")).Configurations[1].Enabled);
        }

        [Fact]
        public async Task ATaskIsEditedThroughACopyAndSavedOrCancelled()
        {
            File.WriteAllText(_support.PathOf("tasks.json"), "[{\"Name\":\"Cleanup\",\"Enabled\":true,\"Interval\":60}]");
            var model = new TaskListViewModel(_support.PathOf("tasks.json"));
            model.SelectedTask = model.Tasks[0];

            // Edit works on a copy in EditedTask, so the listed task keeps 60; Cancel discards the
            // copy.
            model.Edit();
            model.EditedTask.Interval = 120;
            Assert.Equal(60, model.Tasks[0].Interval);
            model.Cancel();
            Assert.Null(model.EditedTask);
            Assert.Equal(60, model.Tasks[0].Interval);

            var changes = new List<string>();
            model.Tasks[0].PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            model.Edit();
            model.EditedTask.Name = "Nightly cleanup";
            model.EditedTask.Interval = 300;
            // Saving copies the edited values back onto the listed task, raising its
            // PropertyChanged, and clears EditedTask.
            await model.SaveAsync();
            Assert.Contains("Name", changes);
            Assert.Null(model.EditedTask);
            Assert.Equal(300, model.Tasks[0].Interval);
            // A fresh model shows the new interval was written to the file.
            Assert.Equal(300, new TaskListViewModel(_support.PathOf("tasks.json")).Tasks[0].Interval);
        }
    }
}
