using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CASScalesExample.Tests
{
    /// <summary>frmMain, shown as Program.Main shows it, driven through its buttons and timer.</summary>
    public sealed class FormTests : IDisposable
    {
        private readonly frmMain form = new frmMain();

        public FormTests()
        {
            // The field initializer has already built frmMain, so the addresses change after
            // construction but before Show.
            StandInScale.PointSettingsHere();
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private T Find<T>(string name) where T : Control
        {
            // Single makes a missing or duplicated control name fail the test instead of picking
            // one.
            return (T)form.Controls.Find(name, true).Single();
        }

        private System.Windows.Forms.Timer UploadTimer
        {
            get
            {
                // This is looked up on every access, so a renamed field leaves GetField null and
                // fails at GetValue.
                var field = typeof(frmMain).GetField("tmrUpload", BindingFlags.NonPublic | BindingFlags.Instance);
                return (System.Windows.Forms.Timer)field.GetValue(form);
            }
        }

        /// <summary>Clicks Upload and pumps the timer's ticks until it stops; returns the list's rows.</summary>
        private string[] Upload()
        {
            Find<Button>("btnLP16Upload").PerformClick();
            var deadline = DateTime.Now.AddSeconds(10);
            // WinForms timer ticks arrive only through the message loop, so DoEvents must run
            // here. If the 10-second deadline passes first, the assertion below fails.
            while (UploadTimer.Enabled && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }

            Assert.False(UploadTimer.Enabled);
            return Find<ListBox>("lbData").Items.Cast<string>().ToArray();
        }

        private static void AssertSampleRecord(int plu, string row)
        {
            Assert.Equal(749, row.Length);
            // For plu 3 the row is 0001000003, then 221 digits, 56 spaces, apple3, and 456
            // trailing spaces, 749 characters in all.
            Assert.Matches("^0001" + plu.ToString("000000") + "[0-9]{221} {56}apple" + plu + " +$", row);
        }

        [Fact]
        public void Start_ShowsTheLP16GroupAndAnEmptyList()
        {
            var group = Find<GroupBox>("gbLP16");

            Assert.Equal("LP-1.6", group.Text);
            // Sorting means the control order inside the group does not affect the check.
            Assert.Equal(new[] { "Delete", "Download", "Upload" }, group.Controls.Cast<Control>().Select(c => c.Text).OrderBy(t => t));
            Assert.Empty(Find<ListBox>("lbData").Items);
        }

        [Fact]
        public void DownloadThenUpload_ListsTheTenSampleRecordsInOrder()
        {
            using (new StandInScale())
            {
                Find<Button>("btnLP16Download").PerformClick();

                string[] rows = Upload();

                Assert.Equal(10, rows.Length);
                for (int i = 0; i < rows.Length; i++)
                {
                    AssertSampleRecord(i + 1, rows[i]);
                }
                Assert.Equal("State: 99", form.Text);
            }
        }

        [Fact]
        public void Delete_RemovesPlu1OfDepartment1()
        {
            using (new StandInScale())
            {
                Find<Button>("btnLP16Download").PerformClick();
                Find<Button>("btnLP16Delete").PerformClick();

                string[] rows = Upload();

                Assert.Equal(9, rows.Length);
                for (int i = 0; i < rows.Length; i++)
                {
                    // With PLU 1 gone every row moves up one, so row i holds PLU i+2 and the rows
                    // run from 2 to 10.
                    AssertSampleRecord(i + 2, rows[i]);
                }
            }
        }

        [Fact]
        public void Upload_WithNoScaleAnswering_LeavesTheListAndTimerAlone()
        {
            var list = Find<ListBox>("lbData");
            list.Items.Add("kept");

            // No StandInScale is started, so nothing answers at 127.0.0.1.
            Find<Button>("btnLP16Upload").PerformClick();

            Assert.Equal(new[] { "kept" }, list.Items.Cast<string>());
            Assert.False(UploadTimer.Enabled);
        }

        [Fact]
        public void SelectionChanged_WithNothingSelected_ShowsNothing()
        {
            // Windows' ListBox raises SelectedIndexChanged when Upload clears a list with a row selected.
            var list = Find<ListBox>("lbData");

            // The method is protected, so reflection raises the event with nothing selected; an
            // exception in a handler would come out as TargetInvocationException.
            typeof(ListBox).GetMethod("OnSelectedIndexChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(list, new object[] { EventArgs.Empty });

            Assert.Null(list.SelectedItem);
        }
    }
}
