/*
 * Keeps a selected index in step with a SegmentedGroup and pushes colour changes into it. A nested
 * listener turns the group's checked id into a child index and raises an event. The handler either
 * adopts that index or, while a programmatic update is running, restores the stored one. The
 * buttons are captured once by Setup, and each colour setter redraws the children through the
 * group's UpdateBackground before it raises its event.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Widget;
using Java.Lang;

using Telrotec.Utils.Droid.Views;

namespace Telrotec.Utils.Droid.Bindables
{
    public class ExtendedSegmentedGroupBindable
    {
        private SegmentedGroup _group;
        private List<RadioButton> _buttons;


        /// <summary>
        /// True only while the SelectedSegment setter runs, which marks check callbacks as side
        /// effects of that update.
        /// </summary>
        private bool _lock;
        /// <summary>
        /// A value of -1 means none selected. Any out-of-range value leaves every button unchecked.
        /// </summary>
        private int _selectedSegment = -1;

        private Color _checkedTextColor;
        private Color _unCheckedTextColor;

        private Color _checkedColor;
        private Color _uncheckedColor;


        public ExtendedSegmentedGroupBindable(SegmentedGroup segmentedGroup)
        {
            this._group = segmentedGroup;
            Setup(_group);

            var onCheckedChange = new OnCheckedChangeListener();
            onCheckedChange.OnSelectedIndexChanged += OnSelectedIndexChangedHandler;
            _group.SetOnCheckedChangeListener(onCheckedChange);
        }

        private void OnSelectedIndexChangedHandler(object sender, EventArgs e)
        {
            if (sender is OnCheckedChangeListener listener)
            {
                // A callback during a programmatic update that reports another index is undone.
                // The stored selection is reapplied, and the listener is corrected through
                // SetSelectedIndex, which raises no event and so cannot recurse.
                if (_lock && listener.SelectedIndex != SelectedSegment)
                {
                    this.OnSelectedSegmentChanged(_group, SelectedSegment);
                    listener.SetSelectedIndex(SelectedSegment);
                }
                else
                {
                    // Otherwise the listener's index is adopted; the setter ignores an equal
                    // value.
                    SelectedSegment = listener.SelectedIndex;
                }
            }
        }

        /// <summary>
        /// Casts every child to RadioButton in its current order. Children added later are not in
        /// the list.
        /// </summary>
        public void Setup(RadioGroup group)
        {
            _buttons = new List<RadioButton>();

            for (int i = 0; i < group.ChildCount; i++)
            {
                _buttons.Add((RadioButton) group.GetChildAt(i));
            }
        }

        public event EventHandler SelectedSegmentChanged;

        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                // The value is stored before the checks change, so the callbacks those checks
                // cause compare against the new index.
                if (_selectedSegment != value)
                {
                    _lock = true;
                    _selectedSegment = value;
                    this.OnSelectedSegmentChanged(_group, _selectedSegment);
                    SelectedSegmentChanged?.Invoke(this, EventArgs.Empty);
                    _lock = false;
                }
            }
        }


        public void OnSelectedSegmentChanged(RadioGroup group, int selectedSegment)
        {
            // Every check is cleared both on the group and on each button before at most one is
            // set again.
            group.ClearCheck();

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].Checked = false;
            }

            // The bound is the group's child count, but the index is applied to the list captured
            // by Setup.
            if (selectedSegment >= 0 && selectedSegment < group.ChildCount)
            {
                group.Check(_buttons[selectedSegment].Id);
                _buttons[selectedSegment].Checked = true;
            }
        }

        public event EventHandler CheckedTextColorChanged;

        /// <summary>
        /// Each colour setter acts only on a real change: it stores the value, copies it to the
        /// group, redraws every child and then raises its event.
        /// </summary>
        public Color CheckedTextColor
        {
            get => _checkedTextColor;
            set
            {
                if (_checkedTextColor != value)
                {
                    _checkedTextColor = value;
                    _group.CheckedTextColor = value;
                    _group.UpdateBackground();
                    CheckedTextColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler UncheckedTextColorChanged;

        public Color UncheckedTextColor
        {
            get => _unCheckedTextColor;
            set
            {
                if (_unCheckedTextColor != value)
                {
                    _unCheckedTextColor = value;
                    _group.UncheckedTextColor = value;
                    _group.UpdateBackground();
                    UncheckedTextColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        public event EventHandler CheckedColorChanged;

        public Color CheckedColor
        {
            get => _checkedColor;
            set
            {
                if (_checkedColor != value)
                {
                    _checkedColor = value;
                    _group.CheckedColor = value;
                    _group.UpdateBackground();
                    CheckedColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        public event EventHandler UncheckedColorChanged;

        public Color UncheckedColor
        {
            get => _uncheckedColor;
            set
            {
                if (_uncheckedColor != value)
                {
                    _uncheckedColor = value;
                    _group.UncheckedColor = value;
                    _group.UpdateBackground();
                    UncheckedColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public class OnCheckedChangeListener : Java.Lang.Object, RadioGroup.IOnCheckedChangeListener
        {
            private int _selectedIndex;

            public event EventHandler OnSelectedIndexChanged;
            
            /// <summary>
            /// Raises on every assignment, even of the same index. SetSelectedIndex is the silent
            /// path.
            /// </summary>
            public int SelectedIndex
            {
                get => _selectedIndex;
                set
                {
                    _selectedIndex = value;
                    OnSelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                }
            }


            public void SetSelectedIndex(int i)
            {
                 _selectedIndex = i;
            }


            /// <summary>
            /// When no child has the id, as after ClearCheck, the index stays as it was and no
            /// event is raised.
            /// </summary>
            public void OnCheckedChanged(RadioGroup group, int checkedId)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var child = group.GetChildAt(i);

                    if (child.Id == checkedId)
                    {
                        SelectedIndex = i;
                        return;
                    }
                }
            }
        }
    }
}
