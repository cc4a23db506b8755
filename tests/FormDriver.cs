using System.Windows.Forms;
using Xunit;

namespace ZenneRex.Tests
{
    /// <summary>
    /// Drives modal dialogs: each time a new form is shown, the next handler gets it, the way a
    /// user would answer it. Message boxes are forms too.
    /// </summary>
    internal static class FormDriver
    {
        public static void Run(Action showDialog, params Action<Form>[] handlers)
        {
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            int next = 0;
            Exception failure = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                if (form == null)
                    return;
                seen.Add(form);
                if (next >= handlers.Length)
                {
                    failure = new InvalidOperationException($"Unexpected dialog \"{form.Text}\".");
                    form.Close();
                    return;
                }
                try { handlers[next++](form); }
                catch (Exception ex) { failure = ex; form.Close(); }
            };
            timer.Start();
            try { showDialog(); }
            finally { timer.Stop(); timer.Dispose(); }
            if (failure != null)
                throw failure;
            Assert.Equal(handlers.Length, next);
        }

        public static T Find<T>(Control parent, string name) where T : Control
            => (T)parent.Controls.Find(name, true).Single();

        public static void Click(Control parent, string name) => Find<Button>(parent, name).PerformClick();

        /// <summary>
        /// The text of a message box, which Mono's message box form keeps in a private field.
        /// </summary>
        public static string MessageText(Form box)
            => (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
    }
}
