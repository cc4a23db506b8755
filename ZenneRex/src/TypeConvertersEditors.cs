/*
 * Property-grid support for editing topographic rule records. Type converters turn enums and
 * booleans into display text, list sign names in a drop-down, show a component list as expandable
 * read-only rows, and order properties by an attribute. UI type editors open modal dialogs and
 * return the picked value; which dialog opens often depends on the exact type of context.Instance.
 * Several editors share static state set from outside: ComponentListEditor.OwnerForm picks which
 * form refreshes on OK, BlockSelectorTypeEditor.OwnerForm is set by HatchByBlockTypeEditor while
 * its nested form is open, and ImageSelectorTypeEditor.FilePath changes how images are edited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZenneRex.Forms;

namespace ZenneRex
{
    /// <summary>
    /// Shows enum values by the text of their DescriptionAttribute, falling back to the member
    /// name, and parses either form back to the enum.
    /// </summary>
    internal class EnumTypeConverter : EnumConverter
    {
        /// <summary>
        /// Kept so ConvertTo and ConvertFrom can reflect over the enum's fields to read their
        /// attributes.
        /// </summary>
        Type _enumType;
        public EnumTypeConverter(Type type) : base(type)
        {
            _enumType = type;
        }

        /// <summary>
        /// Only string is accepted as a target, so the grid asks this converter for display text
        /// alone.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type destType)
        {
            return destType == typeof(string);
        }

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destType)
        {
            // Enum.GetName maps the value to its member name, and the field of that name is where
            // the DescriptionAttribute lives.
            FieldInfo fi = _enumType.GetField(Enum.GetName(_enumType, value));
            DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
            if (description != null)
            {
                return description.Description;
            }

            // With no description the member name from ToString is shown, so undescribed members
            // still display.
            return value.ToString();
        }

        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? srcType)
        {
            return (srcType == typeof(string));
        }

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            // The first field whose description equals the text exactly (case included) wins;
            // fields without a DescriptionAttribute are skipped.
            foreach (FieldInfo fi in _enumType.GetFields())
            {
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                if ((description != null) && ((string)value == description.Description))
                    return Enum.Parse(_enumType, fi.Name);
            }
            // When no description matches, the text is parsed as a member name (or a number, as
            // Enum.Parse allows), so raw names round-trip too.
            return Enum.Parse(_enumType, (string)value);
        }
    }

    /// <summary>
    /// Displays booleans as two fixed words, strTrue and strFalse, and reads them back.
    /// </summary>
    internal class BooleanTypeConverter : BooleanConverter
    {

        readonly string strTrue = "Да";
        readonly string strFalse = "Нет";

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destType)
        {
            // Only false maps to strFalse; true maps to strTrue.
            if (!(bool)value)
                return strFalse;

            return strTrue;
        }

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            // Only text equal to strTrue gives true; strFalse, an empty string or any other text
            // gives false.
            return ((string)value == strTrue);
        }
    }
    /// <summary>
    /// Лист имен знаков, отличающихся подтипом расширения
    /// </summary>
    public class ComboSignListConverter : StringConverter
    {
        /// <summary>
        /// Возвращает пригодные значения для использования в списке
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            // Turning on standard values makes the grid offer a drop-down for the property.
            return true;
        }

        /// <summary>
        /// Возвращает будут ли пригодные значения ограничиваться только теми, которые возвращает метод
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            // Exclusive values limit the entry to names from GetStandardValues instead of free
            // text.
            return true;
        }

        /// <summary>
        /// Возвращает список пригодных значений
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
        {
            // Signs are sorted by description and then by name where descriptions tie, so signs
            // with the same description sit together, but only their names are listed. The list is
            // rebuilt on each call, so it follows whatever CurrentSignsList holds when the
            // drop-down opens.
            List<string> items = TopoRulesManager.CurrentSignsList.OrderBy(x => x.Description).ThenBy(x => x.Name).Select(x => x.Name).ToList();

            return new StandardValuesCollection(items);
        }
    }

    /// <summary>
    /// Shows a List&lt;TopoSignComponent&gt; as one summary line and expands it into one read-only
    /// row per component.
    /// </summary>
    internal class SignComponentConverter : TypeConverter
    {
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            // Non-string targets are left to the base converter.
            if (destinationType != typeof(string)) { return base.ConvertTo(context, culture, value, destinationType); }

            List<TopoSignComponent>? components = value as List<TopoSignComponent>;
            // Any value that is not a List<TopoSignComponent>, null included, shows as a dash.
            if (components == null) { return "-"; }

            // For example, two components whose texts are "A" and "B" show as "A, B".
            return string.Join(", ", components.Select(m => m.ToString()));
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext? context, object? value, Attribute[]? attributes)
        {
            var properties = new List<PropertyDescriptor>();

            List<TopoSignComponent>? components = value as List<TopoSignComponent>;
            if (components != null)
            {
                foreach (var component in components)
                {
                    // Components whose ToString returns null get no row.
                    if (component.ToString() == null) { continue; }

                    // The row name is the count of rows already added, so rows are numbered 0, 1,
                    // 2 with no gaps even when components are skipped.
                    properties.Add(new ComponentDescriptor(component, properties.Count));
                }
            }

            return new PropertyDescriptorCollection(properties.ToArray());
        }

        /// <summary>
        /// One grid row bound to a single component; the row's value is that component's text.
        /// </summary>
        private class ComponentDescriptor : SimplePropertyDescriptor
        {
            public TopoSignComponent Component { get; private set; }
            /// <summary>
            /// The row is named by its index and typed as string, so the grid shows it as plain
            /// text.
            /// </summary>
            public ComponentDescriptor(TopoSignComponent component, int index) : base(component.GetType(), index.ToString(), typeof(string)) { Component = component; }

            public override object? GetValue(object? component)
            {
                return Component.ToString();
            }

            /// <summary>
            /// Writes are ignored, so edits in a component row change nothing.
            /// </summary>
            public override void SetValue(object? component, object? value)
            {
                //nop
            }
        }

    }

    /// <summary>
    /// Sort key read by PropertyOrderComparer; properties without it count as order 0.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order) { Order = order; }
        public int Order { get; private set; }
    }

    /// <summary>
    /// Converter for expandable objects whose child properties are listed in PropertyOrderAttribute
    /// order instead of by name.
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext? context, object? value, Attribute[]? attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
            // Properties come from TypeDescriptor with the grid's attribute filter and are sorted
            // by ascending Order; unmarked ones count as 0, so they fall between negative and
            // positive orders.
            return pdc.Sort(new PropertyOrderComparer());
        }
    }

    public class PropertyOrderComparer : System.Collections.IComparer
    {
        /// <summary>
        /// For example, orders 2 and 5 give -1, placing the order-2 property first; equal orders
        /// give 0.
        /// </summary>
        public int Compare(object? x, object? y)
        {
            PropertyDescriptor? p1 = x as PropertyDescriptor;
            PropertyDescriptor? p2 = y as PropertyDescriptor;
            int thisPropertyOrder = 0;
            int otherPropertyOrder = 0;
            Attribute? attr = p1.Attributes[typeof(PropertyOrderAttribute)];
            if (attr != null) { thisPropertyOrder = (attr as PropertyOrderAttribute).Order; }
            attr = p2.Attributes[typeof(PropertyOrderAttribute)];
            if (attr != null) { otherPropertyOrder = (attr as PropertyOrderAttribute).Order; }

            if (thisPropertyOrder > otherPropertyOrder) { return 1; }
            if (thisPropertyOrder < otherPropertyOrder) { return -1; }
            return 0;
        }
    }


    /// <summary>
    /// Соответствующий редактор для вызова при редактировании коллекций
    /// </summary>
    public class ComponentListEditor : CollectionEditor
    {
        /// <summary>
        /// Static and shared by every instance: callers set it to the form that opened the editor.
        /// Btn_OKClick picks which form to refresh from its type, and UpdateAndExpand reads it to
        /// choose the label text.
        /// </summary>
        public static Form OwnerForm;

        public ComponentListEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// Found in CreateCollectionForm and used by UpdateAndExpand, which does nothing until both
        /// are set.
        /// </summary>
        private PropertyGrid propGrid;
        private Label lblProperties;

        // Mono's collection editor lists an item that has no Name by its type name; the items are
        // listed by their own text, as the properties label names them.
        protected override string GetDisplayText(object value) => Convert.ToString(value);

        /// <summary>
        /// Builds the base form, then sets its title and button captions and hooks its events. Two
        /// layouts are handled: a form without a TableLayoutPanel, and the full layout whose
        /// controls are found by name. Any exception during this setup is swallowed, and the form
        /// is returned as far as it got.
        /// </summary>
        protected override CollectionForm CreateCollectionForm()
        {
            // Получаем экземпляр формы редактора от базового класса
            CollectionForm ret = base.CreateCollectionForm();

            // Once the form is visible the grid is expanded and the label is filled for the first
            // selected item.
            ret.Shown += new EventHandler(CollectionForm_Shown);

            try
            {
                //пытаемся получить имя из атрибутов, указанных в классе элементов списка
                string titleText = "";
                try
                {
                    // The DisplayName of the edited property is tried first.
                    foreach (var item in this.Context.PropertyDescriptor.Attributes)
                    {
                        if (item.GetType() == typeof(DisplayNameAttribute))
                        {
                            titleText = ((DisplayNameAttribute)item).DisplayName;
                            break;
                        }
                    }
                    // Failing that, a DisplayNameAttribute declared on the item type is used; its
                    // first constructor argument is the name.
                    if (titleText == "")//не нашли подходящий атрибут
                    {
                        List<System.Reflection.CustomAttributeData> customAttributeData = this.CollectionItemType.UnderlyingSystemType.CustomAttributes
                            .Where(x => x.AttributeType == typeof(DisplayNameAttribute)).ToList();
                        if (customAttributeData.Any())
                            titleText = customAttributeData.First().ConstructorArguments[0].Value.ToString();
                    }
                }
                catch { }

                // If neither source gives a name, the title shows empty quotes.
                ret.Text = $"Редактор списка \"{titleText}\"";

                //настройка кнопки отменить
                Button cancelButton = ret.CancelButton as Button;
                cancelButton.Text = "Отмена";

                //настройка кнопки ОК
                Button okButton = ret.AcceptButton as Button;
                // Added to the button's own behaviour, so OK still closes the form and also
                // refreshes the owner form.
                okButton.Click += Btn_OKClick;

                //окошко с элементами в списке
                if (!(ret.Controls[0] is TableLayoutPanel))
                {
                    // Mono's collection form has no TableLayoutPanel: its list, grid and labels
                    // stand on the form itself, the properties label before the members label.
                    propGrid = ret.Controls.OfType<PropertyGrid>().FirstOrDefault();
                    // Mono's categorized grid files a category under a property of the same name
                    // (a sign component's Компонент) and then shows nothing, so it stays unsorted.
                    if (propGrid != null)
                        propGrid.PropertySort = PropertySort.NoSort;
                    lblProperties = ret.Controls.OfType<Label>().FirstOrDefault();
                    foreach (ListBox lst in ret.Controls.OfType<ListBox>())
                        lst.SelectedIndexChanged += new EventHandler(LstBox_SelectedIndexChanged);
                    // Mono's form writes its items into the edited list on each change and its
                    // Отмена undoes nothing, so closing without OK (Отмена, Esc or the close box)
                    // puts back the items the list held when shown. Its OK closes with Cancel.
                    okButton.DialogResult = DialogResult.OK;
                    object[] items = null;
                    ret.Shown += (s, e) => items = GetItems(ret.EditValue);
                    ret.FormClosed += (s, e) => { if (ret.DialogResult != DialogResult.OK) SetItems(ret.EditValue, items); };
                    // Returns early so the lookups by control name below, which belong to the full
                    // layout, are not tried here.
                    return ret;
                }

                //таблица полной формы редактора
                TableLayoutPanel tlpMain = ret.Controls[0] as TableLayoutPanel;

                // Controls are looked up by their names in the base form; a missing name gives
                // null, and the exception from the next use goes to the outer catch, leaving the
                // remaining captions unchanged.
                lblProperties = (tlpMain.Controls["propertiesLabel"] as Label);

                ((tlpMain.Controls["membersLabel"] as Label).Text) = "&Компоненты";

                ListBox lstBox = (tlpMain.Controls["listbox"] as ListBox);

                propGrid = tlpMain.Controls["propertyBrowser"] as PropertyGrid;

                // Each selection change re-expands the grid and retitles the properties label.
                lstBox.SelectedIndexChanged += new EventHandler(LstBox_SelectedIndexChanged);

                //таблица кнопок справа
                tlpMain = tlpMain.Controls["addRemoveTableLayoutPanel"] as TableLayoutPanel;
                Button b = tlpMain.Controls["addButton"] as Button;
                b.Text = "Добавить";

                b = tlpMain.Controls["removeButton"] as Button;
                b.Text = "Удалить";
            }
            catch { }

            return ret;
        }

        private void CollectionForm_Shown(object? sender, EventArgs e)
        {
            this.UpdateAndExpand();
        }

        /// <summary>
        /// Only the exact types FrmTopoRuleTreeEditor and FrmEditHatch react (a subclass does not
        /// match); each refreshes its node with UpdateNode(true). A null OwnerForm does nothing.
        /// </summary>
        private void Btn_OKClick(object? sender, EventArgs e)
        {
            if (OwnerForm == null)
                return;

            if (OwnerForm.GetType() == typeof(FrmTopoRuleTreeEditor))
            {
                global::ZenneRex.Forms.FrmTopoRuleTreeEditor treeEditor = (global::ZenneRex.Forms.FrmTopoRuleTreeEditor)OwnerForm;

                treeEditor.UpdateNode(true);
            }
            else if (OwnerForm.GetType() == typeof(FrmEditHatch))
            {
                FrmEditHatch hatchEditor = (FrmEditHatch)OwnerForm;

                hatchEditor.UpdateNode(true);
            }
        }

        private void LstBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            this.UpdateAndExpand();
        }

        /// <summary>
        /// Expands every grid item so the nested properties of the selected element are visible
        /// without clicking. For the hatch editor the label is emptied; otherwise it reads the
        /// properties caption followed by the selected item's text, or just the caption when
        /// nothing is selected.
        /// </summary>
        private void UpdateAndExpand()
        {
            if (propGrid == null || lblProperties == null)
                return;
            propGrid.ExpandAllGridItems();

            if (OwnerForm.GetType() == typeof(FrmEditHatch))
            {
                lblProperties.Text = "";
            }
            else
            {
                lblProperties.Text = $"Свойства {(propGrid.SelectedObject == null ? "" : propGrid.SelectedObject.ToString())}";
            }

        }

    }

    /// <summary>
    /// Редактор типа файла
    /// </summary>
    public class FileSelectorTypeEditor : UITypeEditor
    {
        /// <summary>
        /// With no context or instance the base style is used; otherwise the grid shows a button
        /// that opens a modal dialog.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context == null || context.Instance == null) { return base.GetEditStyle(context); }
            return UITypeEditorEditStyle.Modal;
        }

        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value)
        {

            // Without a context, instance or provider the value is returned unchanged.
            if (context == null || context.Instance == null || provider == null) { return value; }
            IWindowsFormsEditorService editService = null;

            try
            {
                editService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                OpenFileDialog dlgSelect = new OpenFileDialog();
                dlgSelect.Filter = "Файл иконки (*.ico)|*.ico|Библиотека иконок (*.dll)|*.dll";
                dlgSelect.CheckFileExists = true;


                // The value is taken as a file path; a path to a file that does not exist, null
                // included, is cleared so the dialog opens with no preset name.
                string strCurIcon = (string)value;
                if (!File.Exists(strCurIcon)) { strCurIcon = null; }

                dlgSelect.FileName = strCurIcon;

                using (dlgSelect)
                {
                    DialogResult res = dlgSelect.ShowDialog();
                    if (res == DialogResult.OK)
                    {
                        strCurIcon = dlgSelect.FileName;
                    }
                }
                // On cancel this is the earlier path, or null if that path did not exist.
                return strCurIcon;
            }
            finally
            {
                editService = null;
            }
        }
    }

    /// <summary>
    /// Редактор типа картинки
    /// </summary>
    public class ImageSelectorTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Static and shared by all instances; when set, it is checked before any form opens and
        /// can end the edit early.
        /// </summary>
        public static string FilePath
        {
            get; set;
        }
        /// <summary>
        /// Способ редактирования
        /// </summary>
        /// <remarks>
        /// Метод по умолчанию ничего не делает, возвращает 
        /// UITypeEditorEditStyle.None, что означает, что данеое свойство 
        /// не редактируется.
        /// </remarks>
        /// <param name="context">Описание контекста</param>
        /// <returns>Возвращает стиль редактирования</returns>
        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext? context)
        {
            if (context == null || context.Instance == null)
                return base.GetEditStyle(context);
            // Т.к. мы хотим показать форму выбора, то возвращаем Modal
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Отображают интерфейс пользователя для выбора из списка.
        /// </summary>
        /// <param name="context">Описание контекста</param>
        /// <param name="provider">Поставщик</param>
        /// <param name="value">Указывает на значении объекта, для
        /// которого должно быть изменено значение</param>
        /// <returns>
        /// Если значение изменилось, вернет новое значение, иначе -
        /// старое значение объекта.
        /// </returns>
        public override object? EditValue(ITypeDescriptorContext? context,
            IServiceProvider provider, object? value)
        {

            if (context == null || context.Instance == null || provider == null)
                return value;

            //если указана ссылка на действительный файл, значит, работаем с внешним списком файлов растра, а не с Autocad картинками.
            if (!string.IsNullOrEmpty(FilePath))
            {
                // When FilePath is set but the file is missing, an empty string is returned,
                // clearing the property.
                if (!File.Exists(FilePath)) { return ""; }
                // When FilePath has an icon extension the value stays as it is and no form opens;
                // for example, "a.ICO" lowercases to ".ico", which contains "ico".
                if (Path.GetExtension(FilePath).ToLower().Contains("ico")) { return value; }
            }

            // A null value is passed to the picker as an empty name.
            string curImage = value == null ? "" : value.ToString();
            IWindowsFormsEditorService editService = null;

            try
            {
                editService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                //моя форма выбора
                FrmPickImage frm = new FrmPickImage(curImage);

                using (frm)
                {
                    DialogResult res = frm.ShowDialog();
                    if (res == DialogResult.OK)
                    {
                        curImage = frm.SelectedImageName;
                    }
                }
                // On cancel the original text comes back.
                return curImage;
            }
            finally
            {
                editService = null;
            }
        }
    }

    /// <summary>
    /// редактор импорта блока
    /// </summary>
    public class BlockSelectorTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Holds the incoming value so the helper methods can read it without it being passed in.
        /// </summary>
        private object CurrentValue { get; set; }
        /// <summary>
        /// Static: set by HatchByBlockTypeEditor while its nested form is open, so the block picker
        /// can hide that form.
        /// </summary>
        public static FrmEditTopoplanDbRecord OwnerForm;

        /// <summary>
        /// //способ редактирования
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context == null || context.Instance == null) { return base.GetEditStyle(context); }

            //Чтобы значение не было напрямую доступно для редактирования
            //а открывало форму выбора

            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Отображают интерфейс пользователя для выбора из списка.
        /// </summary>
        public override object? EditValue(ITypeDescriptorContext? context,
            IServiceProvider provider, object? value)
        {
            if (context == null || context.Instance == null || provider == null) { return value; }

            CurrentValue = value;

            IWindowsFormsEditorService editService = null;

            try
            {
                editService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                // The exact type of the instance picks the helper; any other type falls through
                // and the value comes back unchanged.
                if (context.Instance.GetType() == typeof(TopoHatchData)) { return ProcessHatchDatabaseRecord(context); }
                if (context.Instance.GetType() == typeof(TopoPointDatabaseRecord)) { return ProcessTopopointDatabaseRecord(context); }
            }
            finally
            {
                editService = null;
            }
            return value;
        }

        private object ProcessTopopointDatabaseRecord(ITypeDescriptorContext? context)
        {
            // The folder is kept in a sibling property named by replacing "Name" with "Path"; for
            // example, "BlockName" reads "BlockPath".
            string propName = context.PropertyDescriptor.Name.Replace("Name", "Path");
            var pi = context.Instance.GetType().GetProperty(propName);
            string path = pi.GetValue(context.Instance).ToString();

            string curValue = CurrentValue == null ? "" : CurrentValue.ToString();

            using OpenFileDialog dlgSelect = new OpenFileDialog();
            dlgSelect.Filter = "Файлы платформы (*.dwg)|*.dwg";
            // The data folder comes from a native call as a BSTR and is turned into a managed
            // string.
            IntPtr ptr = GcProxy.gcdtGetDataPath();
            string gcdataPath = Marshal.PtrToStringBSTR(ptr);

            // A path containing ":\" or "\\" (a drive or network prefix) is used as it stands; any
            // other path, such as "blocks", is taken relative to the data folder.
            string initialDir = (path.Contains(":\\") || path.Contains(@"\\")) ? path : Path.Combine(gcdataPath, path);

            dlgSelect.InitialDirectory = initialDir;
            dlgSelect.FileName = curValue;


            // On cancel the previous name is returned and the folder property is left alone.
            if (dlgSelect.ShowDialog() != DialogResult.OK) { return curValue; }

            curValue = Path.GetFileNameWithoutExtension(dlgSelect.FileName);

            // Removing the data folder prefix keeps the stored path short. For example, with the
            // data folder "D:\gc\data\" (it ends with a separator) and the pick
            // "D:\gc\data\blocks\a.dwg", the remainder is "blocks\a.dwg" and the stored path is
            // "blocks". Only the file name without extension, "a", is returned as the value.
            path = Path.GetDirectoryName(dlgSelect.FileName.Replace(gcdataPath, ""));

            // The folder is written back to the sibling property as a side effect; a file picked
            // outside the data folder stores its full directory.
            pi.SetValue(context.Instance, path);

            return curValue;
        }

        /// <summary>
        /// Opens the block picker with the current block name. The owner record editor, if set, is
        /// hidden while the picker is open and shown again whatever the result; the original name
        /// is returned on cancel.
        /// </summary>
        private object ProcessHatchDatabaseRecord(ITypeDescriptorContext? context)
        {
            string curImage = CurrentValue == null ? "" : CurrentValue.ToString();

            //моя форма выбора
            FrmSelectBlock frm = new FrmSelectBlock(curImage);

            using (frm)
            {
                if (OwnerForm != null)
                {
                    OwnerForm.Hide();
                }

                DialogResult res = frm.ShowDialog();
                if (res == DialogResult.OK)
                {
                    curImage = frm.SelectedBlockName;
                }
                if (OwnerForm != null)
                {
                    OwnerForm.Show();
                }
            }
            return curImage;

        }
    }

    /// <summary>
    /// Редактор типа лини
    /// </summary>
    public class LinetypeSelectorTypeEditor : UITypeEditor
    {
        /// <summary>
        /// With no context or instance the base style is used; otherwise a modal dialog opens.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context == null || context.Instance == null) { return base.GetEditStyle(context); }
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Both hold the arguments of EditValue so the helper methods can use them.
        /// </summary>
        private object CurrentValue { get; set; }
        private IServiceProvider Provider { get; set; }

        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value)
        {
            if (context == null || context.Instance == null || provider == null) { return value; }

            CurrentValue = value;
            Provider = provider;

            if (context.Instance.GetType() == typeof(TopoAreaDatabaseRecord)) { return ProcessTopoAreaDatabaseRecord(); }

            if (context.Instance.GetType() == typeof(TopoLineDatabaseRecord)) { return ProcessTopoLineDatabaseRecord(context); }

            // For any other instance type the result is null, not the original value.
            return null;
        }

        /// <summary>
        /// Area records always open the linetype manager with the current name and return the new
        /// name only on OK.
        /// </summary>
        private object ProcessTopoAreaDatabaseRecord()
        {
            string ruleName = CurrentValue == null ? "" : CurrentValue.ToString();
            IWindowsFormsEditorService editService = null;
            string res = ruleName;

            try
            {
                editService = (IWindowsFormsEditorService)Provider.GetService(typeof(IWindowsFormsEditorService));

                // создаем экземпляр нашей формы
                FrmTopolineManager frm = new FrmTopolineManager();
                frm.LineTypeName = ruleName;

                DialogResult dlgRes = frm.ShowDialog();
                // проверяем результат
                if (dlgRes == DialogResult.OK)
                {
                    res = frm.LineTypeName;
                }
                return res;
            }
            finally
            {
                editService = null;
            }
        }

        private object ProcessTopoLineDatabaseRecord(ITypeDescriptorContext? context)
        {
            string ruleName = CurrentValue == null ? "" : CurrentValue.ToString();
            IWindowsFormsEditorService editService = null;

            try
            {
                //из родительского объекта узнаем, на котором мы стоим
                TopoLineDatabaseRecord ownerObject = (TopoLineDatabaseRecord)context.Instance;

                bool isPolylineFormat = false;
                // The scale comes from a substring of the property name, checked from the largest
                // down. The order matters: a name with "10000" also contains "1000", so testing
                // "1000" first would pick the wrong draw type. A name with none of the numbers
                // uses DrawType500.
                if (context.PropertyDescriptor.Name.Contains("10000"))
                    isPolylineFormat = ownerObject.DrawType10000 == TopolineDrawType.TopolineDrawTypePolyline;
                else if (context.PropertyDescriptor.Name.Contains("5000"))
                    isPolylineFormat = ownerObject.DrawType5000 == TopolineDrawType.TopolineDrawTypePolyline;
                else if (context.PropertyDescriptor.Name.Contains("2000"))
                    isPolylineFormat = ownerObject.DrawType2000 == TopolineDrawType.TopolineDrawTypePolyline;
                else if (context.PropertyDescriptor.Name.Contains("1000"))
                    isPolylineFormat = ownerObject.DrawType1000 == TopolineDrawType.TopolineDrawTypePolyline;
                else
                    isPolylineFormat = ownerObject.DrawType500 == TopolineDrawType.TopolineDrawTypePolyline;


                editService = (IWindowsFormsEditorService)Provider.GetService(typeof(IWindowsFormsEditorService));
                // Polyline drawing opens the linetype manager; any other draw type opens the rule
                // picker, which returns the selected rule name.
                if (isPolylineFormat)
                {
                    //пычкаем форму его редактирования
                    // создаем экземпляр нашей формы
                    FrmTopolineManager frm = new FrmTopolineManager();
                    frm.LineTypeName = ruleName;

                    DialogResult dlgRes = frm.ShowDialog();
                    // проверяем результат
                    if (dlgRes == DialogResult.OK)
                    {
                        ruleName = frm.LineTypeName;
                    }
                }
                else
                {
                    //пычкаем форму выбора
                    using FrmSelectToporules frm = new FrmSelectToporules(ruleName, false, false);

                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        ruleName = frm.SelectedRule;
                    }
                }
                // On cancel in either form the original name is returned.
                return ruleName;
            }
            finally
            {
                editService = null;
            }
        }
    }

    /// <summary>
    /// Редактор типа штриховки
    /// </summary>
    public class HatchSelectorTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context == null || context.Instance == null) { return base.GetEditStyle(context); }
            return UITypeEditorEditStyle.Modal;
        }

        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value)
        {
            if (context == null || context.Instance == null || provider == null) { return value; }
            IWindowsFormsEditorService editService = null;

            string curHatch = value == null ? "" : value.ToString();

            try
            {
                editService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                string patternName = curHatch;
                // The native hatch palette dialog is opened with the current pattern; only when it
                // reports success does its pattern replace the current one.
                bool isOk = AcadExe.acedHatchPalletteDialog(curHatch, loadBitmaps: true, out patternName);
                if (isOk)
                { curHatch = patternName; }

                return curHatch;
            }
            finally
            {
                editService = null;
            }
        }
    }

    /// <summary>
    /// Редактор типа штриховки (с указанием подмножества)
    /// </summary>
    public class HatchByBlockTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Opens the hatch data of a HatchInfoBlock in a nested record editor instead of picking a
        /// value, and keeps its result only on OK.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context == null || context.Instance == null) { return base.GetEditStyle(context); }
            return UITypeEditorEditStyle.Modal;
        }

        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider provider, object? value)
        {
            if (context == null || context.Instance == null || provider == null) { return value; }
            IWindowsFormsEditorService editService = null;


            try
            {
                editService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                TopoHatchData hatch = ((HatchInfoBlock)context.Instance).HatchData;
                // A copy is taken first because the form edits the hatch object itself, and the
                // copy is what a cancel restores.
                TopoHatchData opened = new TopoHatchData().CopyFrom(hatch);

                using FrmEditTopoplanDbRecord frm = new FrmEditTopoplanDbRecord(hatch, "Редактор параметров штриховки", "topoarea_editor.htm");
                // Lets the block picker inside this form hide it while a block is chosen.
                BlockSelectorTypeEditor.OwnerForm = frm;

                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // OK saves the whole hatch database, which takes in the edited hatch.
                    TopoHatchDatabase.Database.SaveData();
                }
                else
                    // Otherwise its old values are put back, as the area editor's OK saves the whole hatch database.
                    hatch.CopyFrom(opened);
                // Cleared after the dialog closes, so a later block pick outside this form hides
                // nothing.
                BlockSelectorTypeEditor.OwnerForm = null;
                // The grid value is returned unchanged; the edit lives in the hatch object.
                return value;
            }
            finally
            {
                editService = null;
            }
        }
    }
}
