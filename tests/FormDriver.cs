using System.Globalization;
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
            var shown = new Stack<Form>();
            int next = 0;
            Exception failure = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                if (form == null)
                    return;
                seen.Add(form);
                shown.Push(form);
                if (next >= handlers.Length)
                {
                    failure = new InvalidOperationException($"Unexpected dialog \"{form.Text}\".");
                    form.Close();
                    return;
                }
                try { handlers[next++](form); }
                catch (Exception ex)
                {
                    // Every dialog opened since the start is closed, so that a failure in a nested
                    // dialog does not leave its owner waiting.
                    failure = ex;
                    foreach (Form open in shown.Where(f => f.Visible).ToList())
                        open.Close();
                }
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
        /// The property grid's row with this label, in any category or expanded property.
        /// </summary>
        public static GridItem Item(PropertyGrid grid, string label)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            return Flatten(new[] { root }, x => x.GridItems.Cast<GridItem>()).First(x => x.Label == label);
        }

        /// <summary>
        /// Selects the property grid's row and presses its "..." button, as a user opens the
        /// row's editor dialog.
        /// </summary>
        public static void OpenEditor(PropertyGrid grid, string label)
        {
            grid.SelectedGridItem = Item(grid, label);
            Flatten(grid.Controls.Cast<Control>(), x => x.Controls.Cast<Control>()).OfType<Button>().Single(b => b.Visible).PerformClick();
        }

        /// <summary>
        /// The items and, after each, all that lies under it: grid rows, controls, tree nodes.
        /// </summary>
        public static IEnumerable<T> Flatten<T>(IEnumerable<T> items, Func<T, IEnumerable<T>> children) =>
            items.SelectMany(x => new[] { x }.Concat(Flatten(children(x), children)));

        /// <summary>
        /// Picks the item of the form's first menu that has this text.
        /// </summary>
        public static void Menu(Form form, string text) =>
            ((ToolStripMenuItem)Find<MenuStrip>(form, "menuMain").Items[0]).DropDownItems
                .Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();

        /// <summary>
        /// Mono's file dialog: types the path as the file name and presses the button.
        /// </summary>
        public static Action<Form> Pick(string path, string button = "Open") => dialog =>
        {
            dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        };

        /// <summary>
        /// Runs the action under the named culture, then puts the current one back.
        /// </summary>
        public static void InCulture(string name, Action action)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try { action(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        /// <summary>
        /// The text of a message box, which Mono's message box form keeps in a private field.
        /// </summary>
        public static string MessageText(Form box)
            => (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
    }
}
