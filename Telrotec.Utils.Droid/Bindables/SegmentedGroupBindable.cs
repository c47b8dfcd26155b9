/*
 * Binds a RadioGroup's checked child to an integer index in both directions. The nested
 * CheckedClass translates checked ids into child positions and raises an event on change, which
 * the binding copies into SelectedSegment. Setting SelectedSegment in turn checks the matching
 * child and raises SelectedSegmentChanged.
 */
using System;
using Android.Widget;
using Java.Lang;


namespace Telrotec.Utils.Droid.Bindables
{
    public class SegmentedGroupBindable
    {
        private RadioGroup _group;
        private CheckedClass _groupChanged;

        private int _selectedSegment = -1;

        public SegmentedGroupBindable(RadioGroup radioGroup)
        {
            _group = radioGroup;

            _groupChanged = new CheckedClass();
            _groupChanged.OnSelectedIndexChanged += GroupChanged_OnSelectedIndexChanged;

            _group.SetOnCheckedChangeListener(_groupChanged);
        }

        /// <summary>
        /// Runs from the group's own check callbacks, so a tap flows into SelectedSegment and out
        /// through its event.
        /// </summary>
        private void GroupChanged_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedSegment = _groupChanged.SelectedIndex;
        }

        public event EventHandler SelectedSegmentChanged;
        /// <summary>
        /// The setter has no equality check, so SelectedSegmentChanged is raised on every
        /// assignment, including one that repeats the current index.
        /// </summary>
        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                _selectedSegment = value;
                // An index with no child there (-1 included) clears the check.
                _group.Check(_group.GetChildAt(value)?.Id ?? -1);
                SelectedSegmentChanged?.Invoke(this, EventArgs.Empty);
            }
        }


        public class CheckedClass : Java.Lang.Object, RadioGroup.IOnCheckedChangeListener
        {
            private int _selectedIndex = -1;

            public event EventHandler OnSelectedIndexChanged;

            public int SelectedIndex
            {
                get => _selectedIndex;
                set
                {
                    // Raises only on an actual change, which ends the cycle of Check calling this
                    // listener again. It starts at -1, none checked.
                    if (_selectedIndex != value)
                    {
                        _selectedIndex = value;
                        OnSelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// A linear search by id: with children A, B and C and C checked, SelectedIndex becomes
            /// 2.
            /// </summary>
            public void OnCheckedChanged(RadioGroup group, int checkedId)
            {
                int count = group.ChildCount;

                for (int i = 0; i < count; i++)
                {
                    var view = group.GetChildAt(i);
                    if (view.Id == checkedId)
                    {
                        SelectedIndex = i;
                        return;
                    }
                }

                // No child has the id: the check was cleared.
                SelectedIndex = -1;
            }
        }
    }
}
