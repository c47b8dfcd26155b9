/*
 * Drives the segmented group and related Android widgets on the host's Context and asserts what
 * they build. The checks cover per-child state-list backgrounds, margins and text colours, and
 * bindables that map a selected index to checked radio buttons and back. They also cover a
 * segmented control, HTML text, image colour filters, a height animation and a square layout.
 * Group builds a group, Drawables pulls the checked and default shapes out of a child's
 * background, and CheckedStates reads each child's checked flag. Tests that depend on pixel sizes
 * set Device.Density first, because dp values scale with it.
 */
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Telrotec.Utils.Droid.Animations;
using Telrotec.Utils.Droid.Bindables;
using Telrotec.Utils.Droid.Views;
using Xunit;
using State = Android.Resource.Attribute;

namespace Telralia.Tests
{
    [Collection(AndroidHost.Name)]
    public class UtilsDroidTests : AndroidHostTest
    {
        private const int Blue = unchecked((int)0xff2196f3);   // radio_button_selected_color
        private const int White = unchecked((int)0xffffffff);  // radio_button_unselected_color
        private static readonly Color Red = new Color(unchecked((int)0xffff0000));

        /// <summary>
        /// Builds a group of count radio buttons with ids 100, 101 and so on. UpdateBackground is
        /// called once all children are added, so each child has the background that Drawables
        /// reads.
        /// </summary>
        private static SegmentedGroup Group(Orientation orientation, int count, IAttributeSet attrs = null)
        {
            var group = attrs == null ? new SegmentedGroup(Context) : new SegmentedGroup(Context, attrs);
            group.Orientation = orientation;
            for (var i = 0; i < count; i++)
                group.AddView(new RadioButton(Context) { Id = 100 + i });
            group.UpdateBackground();
            return group;
        }

        /// <summary>
        /// Looks up the entry for the checked state and the entry matched by an empty state set. In
        /// a StateListDrawable the empty set matches only an entry that requires no state, which is
        /// the unchecked look.
        /// </summary>
        private static (GradientDrawable Checked, GradientDrawable Unchecked) Drawables(View child)
        {
            var list = (StateListDrawable)child.Background;
            return ((GradientDrawable)list.GetStateDrawable(list.FindStateDrawableIndex(new[] { State.StateChecked })),
                    (GradientDrawable)list.GetStateDrawable(list.FindStateDrawableIndex(new int[0])));
        }

        /// <summary>
        /// Reads every child's Checked flag in child order, so expectations compare as whole
        /// arrays.
        /// </summary>
        private static bool[] CheckedStates(ViewGroup group)
            => Enumerable.Range(0, group.ChildCount).Select(i => ((RadioButton)group.GetChildAt(i)).Checked).ToArray();

        // Outer corners rounded (R, 5dp) and inner ones nearly square (r, 0.1dp), per child.
        [Theory]
        [InlineData(Orientation.Horizontal, new[] { "RRrrrrRR", "rrrrrrrr", "rrRRRRrr" })]
        [InlineData(Orientation.Vertical, new[] { "RRRRrrrr", "rrrrrrrr", "rrrrRRRR" })]
        [InlineData(Orientation.Horizontal, new[] { "RRRRRRRR" })]
        public void UpdateBackground_RoundsCornersByPositionAndOrientation(Orientation orientation, string[] corners)
        {
            // At density 2, R is 10px and r is 0.2px. Each string gives the eight radii
            // GradientDrawable takes as x,y pairs for top-left, top-right, bottom-right and
            // bottom-left. Horizontal "RRrrrrRR" rounds only the first child's left corners,
            // vertical "RRRRrrrr" rounds only its top ones, and a lone child is rounded on every
            // corner.
            Device.Density = 2;
            var group = Group(orientation, corners.Length);

            for (var i = 0; i < corners.Length; i++)
            {
                var expected = corners[i].Select(c => c == 'R' ? 10f : 0.2f).ToArray();
                var (on, off) = Drawables(group.GetChildAt(i));
                Assert.Equal(expected, on.GetCornerRadii());
                Assert.Equal(expected, off.GetCornerRadii());
            }
        }

        // Colours and border from the part's resources; children overlap by the border.
        [Fact]
        public void UpdateBackground_TakesResourceColoursAndBorder_AndOverlapsChildren()
        {
            Device.Density = 2;
            var group = Group(Orientation.Horizontal, 3);
            var (on, off) = Drawables(group.GetChildAt(1));
            var text = ((Button)group.GetChildAt(1)).TextColors;

            Assert.Equal((Blue, 2, Blue), (on.Color.DefaultColor, on.StrokeWidth, on.StrokeColor));
            Assert.Equal((White, 2, Blue), (off.Color.DefaultColor, off.StrokeWidth, off.StrokeColor));
            // At density 2 the stroke is 2px. Every child but the last gets a right margin of
            // minus that width, so neighbouring borders overlap instead of doubling, and the last
            // child keeps 0.
            Assert.Equal(new[] { -2, -2, 0 }, Enumerable.Range(0, 3).Select(i => ((LinearLayout.LayoutParams)group.GetChildAt(i).LayoutParameters).RightMargin));
            // Text is white when checked, light gray by default and gray when pressed.
            Assert.Equal((Color.White.ToArgb(), Color.LightGray.ToArgb(), Color.Gray.ToArgb()),
                (text.GetColorForState(new[] { State.StateChecked }, 0), text.DefaultColor, text.GetColorForState(new[] { State.StatePressed }, 0)));
        }

        // XML attributes override the resources; unset ones and "@color/" refer to them.
        [Fact]
        public void Constructor_WithAttributes_OverridesResources()
        {
            // Border, radius and checked background are given explicitly. The checked text colour
            // is a @color/ reference that resolves to the same value as Blue, and the unchecked
            // background keeps the resource White.
            var attrs = new XmlAttributeSet(("app:sc_border_width", "3dp"), ("app:sc_corner_radius", "8dp"),
                ("app:sc_checked_background_color", "#ffff0000"), ("app:sc_checked_text_color", "@color/radio_button_selected_color"));
            var group = Group(Orientation.Vertical, 2, attrs);
            var (on, off) = Drawables(group.GetChildAt(0));

            // The first radii entry stands for the 8dp corner, and the stroke width matches the
            // 3dp border.
            Assert.Equal((Red.ToArgb(), 3, 8f), (on.Color.DefaultColor, on.StrokeWidth, on.GetCornerRadii()[0]));
            Assert.Equal(White, off.Color.DefaultColor);
            Assert.Equal(Blue, ((Button)group.GetChildAt(0)).TextColors.GetColorForState(new[] { State.StateChecked }, 0));
            // A vertical group overlaps along the bottom edge, so the margin there is minus the
            // 3-wide border.
            Assert.Equal(-3, ((LinearLayout.LayoutParams)group.GetChildAt(0).LayoutParameters).BottomMargin);
        }

        // A selection checks that button alone; -1 and one past the end check none.
        [Theory]
        [InlineData(1, new[] { false, true, false })]
        [InlineData(-1, new[] { false, false, false })]
        [InlineData(3, new[] { false, false, false })]
        public void ExtendedBindable_SelectedSegment_ChecksByIndex(int index, bool[] expected)
        {
            var group = Group(Orientation.Horizontal, 3);
            // Selecting 0 in the initializer happens before the handler is attached, so changes
            // counts only the set under test. Index 3 is one past the last of the three children.
            var bindable = new ExtendedSegmentedGroupBindable(group) { SelectedSegment = 0 };
            var changes = 0;
            bindable.SelectedSegmentChanged += (s, e) => changes++;

            bindable.SelectedSegment = index;

            Assert.Equal(expected, CheckedStates(group));
            // The event fires once even when the index checks nothing.
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ExtendedBindable_CheckInGroup_SelectsItsIndex()
        {
            var group = Group(Orientation.Horizontal, 3);
            var bindable = new ExtendedSegmentedGroupBindable(group);

            group.Check(group.GetChildAt(2).Id);

            Assert.Equal(2, bindable.SelectedSegment);
            Assert.Equal(new[] { false, false, true }, CheckedStates(group));
            Assert.Equal(group.GetChildAt(2).Id, group.CheckedRadioButtonId);
        }

        // A check made while a selection is applied gives way to that selection.
        [Theory]
        [InlineData(2, new[] { false, false, true }, 102)]
        [InlineData(3, new[] { false, false, false }, -1)]
        public void ExtendedBindable_CheckDuringSelection_IsOverridden(int index, bool[] expected, int checkedId)
        {
            var group = Group(Orientation.Horizontal, 3);
            // The handler checks child 0 while the new selection is being applied. The
            // expectations show that the selection still wins: id 102 is checked for index 2, and
            // no id (-1) for index 3.
            var bindable = new ExtendedSegmentedGroupBindable(group) { SelectedSegment = 1 };
            bindable.SelectedSegmentChanged += (s, e) => group.Check(group.GetChildAt(0).Id);

            bindable.SelectedSegment = index;

            Assert.Equal(index, bindable.SelectedSegment);
            Assert.Equal(expected, CheckedStates(group));
            Assert.Equal(checkedId, group.CheckedRadioButtonId);
        }

        // A colour change rebuilds the backgrounds once.
        [Fact]
        public void ExtendedBindable_CheckedColour_RebuildsBackgroundsOnChange()
        {
            var group = Group(Orientation.Horizontal, 2);
            var bindable = new ExtendedSegmentedGroupBindable(group);
            var changes = 0;
            bindable.CheckedColorChanged += (s, e) => changes++;

            // Setting the same colour twice raises the event once, so an unchanged value neither
            // notifies nor rebuilds. Child 1's checked shape then carries Red.
            bindable.CheckedColor = Red;
            bindable.CheckedColor = Red;

            Assert.Equal(1, changes);
            Assert.Equal(Red.ToArgb(), Drawables(group.GetChildAt(1)).Checked.Color.DefaultColor);
        }

        // -1 while none is checked; a first check of child 0 is reported.
        [Fact]
        public void Bindable_SelectedSegment_BothWays()
        {
            var group = Group(Orientation.Horizontal, 3);
            // Unlike the extended bindable, it starts at -1 because no child is checked yet.
            var bindable = new SegmentedGroupBindable(group);
            var changes = 0;
            bindable.SelectedSegmentChanged += (s, e) => changes++;
            Assert.Equal(-1, bindable.SelectedSegment);

            // A check made in the group flows to the bindable and raises its event; setting the
            // bindable then flows back to the group.
            group.Check(group.GetChildAt(0).Id);
            Assert.Equal((0, 1), (bindable.SelectedSegment, changes));

            bindable.SelectedSegment = 2;
            Assert.Equal(new[] { false, false, true }, CheckedStates(group));
        }

        // -1 and past the end check none; checking the same child afterwards selects it again.
        [Theory]
        [InlineData(-1)]
        [InlineData(3)]
        public void Bindable_SelectedSegmentOutsideChildren_ChecksNone(int index)
        {
            var group = Group(Orientation.Horizontal, 3);
            var bindable = new SegmentedGroupBindable(group) { SelectedSegment = 1 };

            bindable.SelectedSegment = index;
            Assert.Equal(new[] { false, false, false }, CheckedStates(group));

            // After an out-of-range selection has cleared every child, checking child 1 again
            // still updates SelectedSegment to 1.
            group.Check(group.GetChildAt(1).Id);
            Assert.Equal(1, bindable.SelectedSegment);
        }

        // A click selects its button: tinted rounded background, selected text colour, raised;
        // the control's background colour stays through a new corner radius.
        [Fact]
        public void SegmentedControl_Click_SelectsTintsAndRaises()
        {
            // SelectedColor is set before any button is added, and the click below is the only
            // selection made.
            var control = new BindableSegmentedControl(Context) { SelectedColor = Red };
            foreach (var title in new[] { "A", "B", "C" })
                control.AddSegmentButton(title);
            var changes = 0;
            control.SelectedSegmentChanged += (s, e) => changes++;

            ((Button)control.GetChildAt(1)).PerformClick();

            var selected = (Button)control.GetChildAt(1);
            var other = (Button)control.GetChildAt(0);
            Assert.Equal((1, 1), (control.SelectedSegment, changes));
            // Radius 16 and elevation 10 are not set here, so they come from the control itself.
            // The unselected button has no background, no elevation and gray text.
            Assert.Equal((Red.ToArgb(), 16f, 10f), (selected.Background.Tint.Value, ((GradientDrawable)selected.Background).CornerRadius, selected.Elevation));
            Assert.Equal(Color.Black.ToArgb(), selected.TextColors.DefaultColor);
            Assert.Equal((null, 0f, Color.Gray.ToArgb()), (other.Background, other.Elevation, other.TextColors.DefaultColor));

            // A new corner radius keeps the control's background colour.
            control.BackGroundcolor = Red;
            // The colour is set before the radius, and the check shows that the rebuilt background
            // keeps the tint.
            control.CornerRadius = 8;
            Assert.Equal((Red.ToArgb(), 8f), (control.Background.Tint.Value, ((GradientDrawable)control.Background).CornerRadius));
        }

        // HTML shown as spanned text, on both sides of API 24.
        [Theory]
        [InlineData(23)]
        [InlineData(24)]
        public void HtmlText_SetsSpannedText(int sdk)
        {
            // The same input must render identically whether the device reports 23 or 24: tags
            // removed and &amp; decoded.
            Device.SdkInt = sdk;
            var view = new TextView(Context);

            new BindableHTMLText(() => view).Text = "<b>Hi</b> &amp; <i>bye</i>";

            Assert.Equal("Hi & bye", view.Text);
            Assert.IsAssignableFrom<ISpanned>(view.TextFormatted);
        }

        // Color filters at once; ColorAnimated animates (one view fetch per frame) to the new colour.
        [Fact]
        public void ReplaceImageColor_SetsOrAnimatesTheFilter()
        {
            var image = new ImageView(Context);
            var fetches = 0;
            // The factory counts how often the view is fetched.
            var bindable = new BindableRelpaceImageColor(() => { fetches++; return image; });

            bindable.Color = System.Drawing.Color.Red;
            // A plain Color set fetches the view once and applies the filter immediately.
            Assert.Equal((Red, 1), (image.ColorFilter.Value, fetches));

            bindable.ColorAnimated = System.Drawing.Color.Blue;
            // Subtracting the one fetch made by Color gives the number of animation frames. The
            // animation has already run to its end when the setter returns.
            var frames = fetches - 1;
            // This animates again to the colour already shown. The final check expects no further
            // fetch, so no frames run.
            bindable.ColorAnimated = System.Drawing.Color.Blue;

            Assert.Equal(unchecked((int)0xff0000ff), image.ColorFilter.Value.ToArgb());
            // More than two frames shows the change was animated rather than applied in one step.
            Assert.True(frames > 2);
            Assert.Equal(frames + 1, fetches);
        }

        // The height follows the animation linearly; ChangeDirection swaps start and target.
        [Fact]
        public void ResizeHeight_InterpolatesAndReverses()
        {
            var view = new View(Context) { LayoutParameters = new ViewGroup.LayoutParams(50, 100) };
            // Runs from the current height of 100 towards 300 over 100 ms.
            var animation = new ResizeHeightAnimation(view, 300) { Duration = 100 };

            // Select is lazy, so the frames run in order only when ToArray is called below.
            // Heights follow 100 + (300 − 100) · t / 100, giving 100, 200 and 300.
            var heights = new[] { 0L, 50L, 100L }.Select(t => { animation.GetTransformation(t, new Transformation()); return view.LayoutParameters.Height; });

            Assert.Equal(new[] { 100, 200, 300 }, heights.ToArray());
            // Each frame requests a layout, so the new height takes effect.
            Assert.True(view.IsLayoutRequested);
            animation.ChangeDirection();
            // After ChangeDirection the pair reads (300, 100), the reverse of start and target.
            Assert.Equal((300, 100), animation.GetTargetHeights());
        }

        [Fact]
        public void SquareLayout_MeasuresHeightAsWidth()
        {
            var layout = new SquareLayout(Context);

            // Width is exactly 300 and height exactly 500; the layout ignores the 500 and measures
            // 300 by 300.
            layout.Measure(View.MeasureSpec.MakeMeasureSpec(300, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(500, MeasureSpecMode.Exactly));

            Assert.Equal((300, 300), (layout.MeasuredWidth, layout.MeasuredHeight));
        }
    }
}
