using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The dialogs and message boxes share one UI, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeklaIO.Tests
{
    internal static class MessageBoxes
    {
        /// <summary>
        /// Runs action, closing each message box that opens meanwhile; returns "caption: text" of each.
        /// </summary>
        internal static List<string> Closing(Action action)
        {
            List<string> seen = new List<string>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen.Add(form.Text + ": " + text.GetValue(form));
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }
    }
}
