/*
 * Describes a settings form as a tree of layout and input elements without referring to any UI
 * toolkit. Containers such as grids, stacks, tabs and group boxes hold children. Binding elements
 * carry a TargetProperty which, combined with the parent path given at construction, names the
 * settings property the control edits. The static helpers build and split the dotted paths used
 * for that binding. Labelled elements carry caption text and a NeedsLabel flag, which wrapping
 * elements such as CheckSetting clear on their content.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils
{
    public class SettingsUIMap : ISettingsUIMapFramepartMulti
    {
        public List<Element> Children { get; set; }

        public SettingsUIMap()
        {
            Children = new List<Element>();
        }

        /// <summary>
        /// Joins the two parts with a single dot and treats an empty part as absent. Examples:
        /// ("a", "b") gives "a.b", ("a.", "b") gives "a.b", (null, "b") gives "b", and ("a", "")
        /// gives "a".
        /// </summary>
        public static string sGenPropPath(string parentPath, string target)
        {
            if (string.IsNullOrEmpty(parentPath))
                return target;
            if (string.IsNullOrEmpty(target))
                return parentPath;
            if (parentPath.EndsWith("."))
                return parentPath + target;
            return parentPath + "." + target;
        }
        /// <summary>
        /// Drops the first path segment. Example: "root.x.y" gives "x.y". The inputs "abc", ".x"
        /// and "a." come back unchanged, because they have no dot, the dot comes first, or nothing
        /// follows it.
        /// </summary>
        public static string sGenTarget(string fullPropPath)
        {
            if (string.IsNullOrEmpty(fullPropPath))
                return fullPropPath;
            int firstDot = fullPropPath.IndexOf('.');
            if (firstDot <= 0 || firstDot + 1 >= fullPropPath.Length)
                return fullPropPath;
            return fullPropPath.Substring(firstDot + 1);
        }

        /// <summary>
        /// Base of every node. Grid position and span default to 0, and Margin defaults to 3.
        /// </summary>
        public abstract class Element
        {
            public int ColumnIndex { get; set; }
            public int ColumnSpan { get; set; }
            public int RowIndex { get; set; }
            public int RowSpan { get; set; }
            public int Margin { get; set; }
            public object Tag { get; set; }

            public Element()
            {
                Margin = 3;
            }
        }
        /// <summary>
        /// ToString returns Display, so anything that renders items through ToString shows the text
        /// rather than the value.
        /// </summary>
        public class Choice
        {
            public object Value { get; private set; }
            public string Display { get; private set; }

            public Choice(object value, string display)
            {
                Value = value;
                Display = display;
            }

            public override string ToString()
            {
                return Display;
            }
        }
        /// <summary>
        /// Holds any number of children, starting with an empty list.
        /// </summary>
        public abstract class FramepartMulti : Element, ISettingsUIMapFramepartMulti
        {
            public List<Element> Children { get; set; }

            public FramepartMulti()
            {
                Children = new List<Element>();
            }
        }
        /// <summary>
        /// Holds at most one child, which is null until set.
        /// </summary>
        public abstract class FramepartSingle : Element, ISettingsUIMapFramepartSingle
        {
            public Element Child { get; set; }

            public FramepartSingle()
                : base()
            {
            }
        }
        /// <summary>
        /// SourceProperty starts as null and TargetProperty as an empty string, so
        /// TargetPropertyFull initially equals the parent path.
        /// </summary>
        public abstract class BindingElement : Element
        {
            string mParentPath;

            public string SourceProperty { get; set; }
            public string TargetProperty { get; set; }
            /// <summary>
            /// Recomputed on each read. With parent path "General" and TargetProperty "Name" it
            /// returns "General.Name".
            /// </summary>
            public string TargetPropertyFull { get { return sGenPropPath(mParentPath, TargetProperty); } }

            public BindingElement(string parentPath)
            {
                mParentPath = parentPath;
                TargetProperty = string.Empty;
                SourceProperty = null;
            }
        }
        public class Label : BindingElement
        {
            public string Text { get; set; }

            public Label(string parentPath)
                : base(parentPath)
            {
                Text = string.Empty;
            }
        }
        /// <summary>
        /// Adds no members; only its type distinguishes it from Label.
        /// </summary>
        public class LabelTitle : Label
        {
            public LabelTitle(string parentPath)
                : base(parentPath)
            {
            }
        }
        /// <summary>
        /// NeedsLabel defaults to true. Containers that supply their own caption clear it.
        /// </summary>
        public abstract class ElementLabelled : BindingElement, ISettingsUIMapLabelled
        {
            public string Label { get; set; }
            public bool NeedsLabel { get; set; }

            public ElementLabelled(string parentPath)
                : base(parentPath)
            {
                Label = string.Empty;
                NeedsLabel = true;
            }
        }
        /// <summary>
        /// Columns and Rows are left null by the constructor.
        /// </summary>
        public class Grid : FramepartMulti
        {
            public List<int> Columns { get; set; }
            public List<int> Rows { get; set; }

            public Grid()
            {
            }
        }
        /// <summary>
        /// Lays children out vertically unless Direction is changed.
        /// </summary>
        public class Stack : FramepartMulti
        {
            public DIRECTION Direction { get; set; }

            public Stack()
                : base()
            {
                Direction = DIRECTION.Vertical;
            }

            public enum DIRECTION
            {
                Horizontal,
                Vertical,
            }
        }
        public class GroupBox : FramepartSingle
        {
            public string Title { get; set; }

            public GroupBox()
                : base()
            {
                Title = string.Empty;
            }
        }
        /// <summary>
        /// A Grid that also carries its own caption and NeedsLabel flag, like ElementLabelled.
        /// </summary>
        public class SubGrid : Grid, ISettingsUIMapLabelled
        {
            public string Label { get; set; }
            public bool NeedsLabel { get; set; }

            public SubGrid()
            {
                Label = string.Empty;
                NeedsLabel = true;
            }
        }
        public class Tab : FramepartMulti
        {
            public Tab()
            {
            }
        }
        public class Textbox : ElementLabelled
        {
            public bool IsMultiLine { get; set; }
            public bool IsReadonly { get; set; }
            public string Text { get; set; }

            public Textbox(string parentPath)
                : base(parentPath)
            {
                IsMultiLine = false;
                IsReadonly = false;
                Text = string.Empty;
            }
        }
        /// <summary>
        /// FilterString starts as null.
        /// </summary>
        public abstract class Path : ElementLabelled
        {
            public string FilterString { get; set; }

            public Path(string parentPath)
                : base(parentPath)
            {
                FilterString = null;
            }
        }
        public class PathDirectory : Path
        {
            public PathDirectory(string parentPath)
                : base(parentPath)
            {
            }
        }
        public class PathFile : Path
        {
            public bool IsOpenMode { get; set; }

            public PathFile(string parentPath)
                : base(parentPath)
            {
                IsOpenMode = true;
            }
        }
        /// <summary>
        /// Has the same members as Textbox; only the type differs.
        /// </summary>
        public class Password : Textbox
        {
            public Password(string parentPath)
                : base(parentPath)
            {
            }
        }
        /// <summary>
        /// Holds the range and step of a numeric input. The subclasses below default to the full
        /// range of their type with a step of 1.
        /// </summary>
        public abstract class Value<T> : ElementLabelled
        {
            public T MinValue { get; set; }
            public T MaxValue { get; set; }
            public T StepValue { get; set; }

            public Value(string parentPath, T min, T max, T step)
                : base(parentPath)
            {
                MinValue = min;
                MaxValue = max;
                StepValue = step;
            }
        }
        public class ValueDecimal : Value<decimal>
        {
            public ValueDecimal(string parentPath)
                : base(parentPath, decimal.MinValue, decimal.MaxValue, 1M)
            {
            }
        }
        public class ValueDouble : Value<double>
        {
            public ValueDouble(string parentPath)
                : base(parentPath, double.MinValue, double.MaxValue, 1.0)
            {
            }
        }
        public class ValueInt : Value<int>
        {
            public ValueInt(string parentPath)
                : base(parentPath, int.MinValue, int.MaxValue, 1)
            {
            }
        }
        public class Check : ElementLabelled
        {
            public Check(string parentPath)
                : base(parentPath)
            {
            }
        }
        /// <summary>
        /// Starts with NeedsLabel false. Content is stored as given and left untouched, unlike
        /// CheckSetting's.
        /// </summary>
        public class CheckGroup : ElementLabelled
        {
            public Element Content { get; set; }

            public CheckGroup(string parentPath)
                : base(parentPath)
            {
                NeedsLabel = false;
            }
        }
        public class CheckSetting : ElementLabelled
        {
            ElementLabelled mContent;

            /// <summary>
            /// Setting non-null content clears its NeedsLabel and sets its Margin to 0, so no
            /// second caption or spacing is added. Setting null just stores null, and replacing the
            /// content does not restore the previous element's values.
            /// </summary>
            public ElementLabelled Content
            {
                get { return mContent; }
                set
                {
                    mContent = value;
                    if (mContent != null)
                    {
                        mContent.NeedsLabel = false;
                        mContent.Margin = 0;
                    }
                }
            }

            public CheckSetting(string parentPath)
                : base(parentPath)
            {
                NeedsLabel = false;
            }
        }
        public class RadioCheck : ElementLabelled
        {
            public RadioCheck(string parentPath)
                : base(parentPath)
            {
            }
        }
        public class ColorPicker : ElementLabelled
        {
            public ColorPicker(string parentPath)
                : base(parentPath)
            {
            }
        }
        /// <summary>
        /// Choices defaults to an empty array and DisplayProperty to null.
        /// </summary>
        public class ListBox : ElementLabelled
        {
            public IEnumerable<object> Choices { get; set; }
            public string DisplayProperty { get; set; }

            public ListBox(string parentPath)
                : base(parentPath)
            {
                Choices = new object[0];
                DisplayProperty = null;
            }
        }
        /// <summary>
        /// Inherits the choices and display property of ListBox; only the type differs.
        /// </summary>
        public class ComboBox : ListBox
        {
            public ComboBox(string parentPath)
                : base(parentPath)
            {
            }
        }
        /// <summary>
        /// Binding members come from BindingElement, while clicks are reported to subscribers
        /// through OnClick.
        /// </summary>
        public class Button : BindingElement
        {
            public delegate void ButtonEvent(Button sender);

            public string Text { get; set; }

            public event ButtonEvent OnClick;

            public Button(string parentPath)
                : base(parentPath)
            {
                Text = string.Empty;
            }

            /// <summary>
            /// Raises OnClick with this button as sender. With no handlers attached, nothing
            /// happens.
            /// </summary>
            public void Clicked()
            {
                if (OnClick != null)
                    OnClick(this);
            }
        }
        /// <summary>
        /// Adds the labelled-element members to Button, because a class cannot also derive from
        /// ElementLabelled.
        /// </summary>
        public class ButtonLabelled : Button, ISettingsUIMapLabelled
        {
            public string Label { get; set; }
            public bool NeedsLabel { get; set; }

            public ButtonLabelled(string parentPath)
                : base(parentPath)
            {
                Label = string.Empty;
                NeedsLabel = true;
            }
        }
    }
}
