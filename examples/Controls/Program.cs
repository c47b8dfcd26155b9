// Shows the controls of Telrotec.Utils.Droid on the stand-in Android: a segmented group built in
// code and one from layout attributes, both bindings of their selection, the segmented control,
// the HTML text, the image tint, the height animation and the square layout, and prints what each
// control then holds.
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Telrotec.Utils.Droid.Animations;
using Telrotec.Utils.Droid.Bindables;
using Telrotec.Utils.Droid.Views;
using Color = Android.Graphics.Color;
using State = Android.Resource.Attribute;

namespace Controls
{
    /// <summary>
    /// Drives each control through calls and prints its resulting state. The two bindable sections
    /// reuse the horizontal and vertical groups built at the start.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Every view here is created on the application context, not on an activity.
        /// </summary>
        private static Context Context => Application.Context;

        public static void Main()
        {
            // Two pixels per dp: the 1dp border is 2 px, the 5dp corners 10 px.
            Device.Density = 2;

            Console.WriteLine("== SegmentedGroup from code, horizontal");
            // AddButtons returns the same group, so the orientation from the initializer is
            // already set when the buttons are added and the background is updated.
            var horizontal = AddButtons(new SegmentedGroup(Context) { Orientation = Orientation.Horizontal });
            PrintGroup(horizontal);

            // As a layout file would give them: <...SegmentedGroup app:sc_border_width="3dp" ...>.
            Console.WriteLine("== SegmentedGroup from layout attributes, vertical");
            // Each tuple holds an attribute name and its raw text: dimensions in dp, a literal
            // ARGB color and a color resource reference. sc_unchecked_background_color is not
            // given.
            var attrs = new XmlAttributeSet(("app:sc_border_width", "3dp"), ("app:sc_corner_radius", "8dp"),
                ("app:sc_checked_background_color", "#ffff5722"), ("app:sc_checked_text_color", "@color/radio_button_selected_color"));
            var vertical = AddButtons(new SegmentedGroup(Context, attrs) { Orientation = Orientation.Vertical });
            PrintGroup(vertical);

            Console.WriteLine("== ExtendedSegmentedGroupBindable on the horizontal group");
            // The counter goes up on each SelectedSegmentChanged raise, and Selections prints it
            // after every step.
            var extended = new ExtendedSegmentedGroupBindable(horizontal);
            var extendedChanges = 0;
            extended.SelectedSegmentChanged += (s, e) => extendedChanges++;
            // The getter, setter and counter are passed as delegates, so Selections drives both
            // binding types in the same way.
            Selections(horizontal, () => extended.SelectedSegment, i => extended.SelectedSegment = i, () => extendedChanges);
            // unchecked lets an ARGB literal above int.MaxValue, such as 0xff4caf50, be cast to a
            // negative int without an overflow error.
            extended.CheckedColor = new Color(unchecked((int)0xff4caf50));
            extended.UncheckedTextColor = new Color(unchecked((int)0xff9e9e9e));
            Console.WriteLine("after CheckedColor #FF4CAF50 and UncheckedTextColor #FF9E9E9E:");
            // Printing the group a second time shows what the two color properties changed in its
            // drawables and text colors.
            PrintGroup(horizontal);

            Console.WriteLine("== SegmentedGroupBindable on the vertical group");
            var bindable = new SegmentedGroupBindable(vertical);
            var changes = 0;
            bindable.SelectedSegmentChanged += (s, e) => changes++;
            Selections(vertical, () => bindable.SelectedSegment, i => bindable.SelectedSegment = i, () => changes);

            Console.WriteLine("== BindableSegmentedControl");
            // SelectedColor is set in the initializer, before any segment button exists.
            var control = new BindableSegmentedControl(Context) { SelectedColor = new Color(unchecked((int)0xff2196f3)) };
            foreach (var title in new[] { "Day", "Week", "Month" })
                control.AddSegmentButton(title);
            control.SelectedSegmentChanged += (s, e) => Console.WriteLine("SelectedSegmentChanged: " + control.SelectedSegment);
            ((Button)control.GetChildAt(1)).PerformClick();
            for (var i = 0; i < control.ChildCount; i++)
            {
                var button = (Button)control.GetChildAt(i);
                // The cast throws unless the buttons carry LinearLayout parameters, which hold the
                // weight printed below.
                var margins = (LinearLayout.LayoutParams)button.LayoutParameters;
                Console.WriteLine($"{button.Text}: background {Describe(button.Background)}, text {new Color(button.TextColors.DefaultColor)}, " +
                    $"elevation {button.Elevation}, weight {margins.Weight}, margins {Margins(margins)}");
            }

            Console.WriteLine("== BindableHTMLText");
            var textView = new TextView(Context);
            // The binding receives a function that returns the view, not the view itself; setting
            // Text passes the HTML through it.
            new BindableHTMLText(() => textView).Text = "<p><b>Free</b> delivery &amp; returns</p><p>Order by <i>4 pm</i></p>";
            // Newlines are escaped so the text prints on one line. The ?. prints an empty type
            // name when TextFormatted is null.
            Console.WriteLine($"text \"{textView.Text.Replace("\n", "\\n")}\" ({textView.TextFormatted?.GetType().Name})");

            Console.WriteLine("== BindableRelpaceImageColor");
            var image = new ImageView(Context);
            var frames = 0;
            // Each call of the view function increments frames, so the count printed after
            // ColorAnimated shows how often the binding fetched the image.
            var tint = new BindableRelpaceImageColor(() => { frames++; return image; });
            tint.Color = System.Drawing.Color.Red;
            Console.WriteLine($"Color Red: colour filter {image.ColorFilter}");
            // Reset here so that only the calls made for the animated change are counted.
            frames = 0;
            tint.ColorAnimated = System.Drawing.Color.Blue;
            Console.WriteLine($"ColorAnimated Blue: colour filter {image.ColorFilter} after {frames} frames");

            Console.WriteLine("== ResizeHeightAnimation");
            // The panel starts 100 px high, with its width set to MatchParent.
            var panel = new View(Context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 100) };
            var animation = new ResizeHeightAnimation(panel, 300) { Duration = 200 };
            // Select is lazy, so the samples are taken only when string.Join enumerates heights
            // inside the next WriteLine, at 0, 50, 100, 150 and 200 ms.
            var heights = new[] { 0L, 50L, 100L, 150L, 200L }.Select(t =>
            {
                // Each call samples the animation at time t, and the lambda then returns the
                // height left in the panel's layout parameters.
                animation.GetTransformation(t, new Transformation());
                return panel.LayoutParameters.Height;
            });
            Console.WriteLine($"heights over 200 ms: {string.Join(", ", heights)}; layout requested {panel.IsLayoutRequested}");
            // GetTargetHeights is read after ChangeDirection, so it prints the pair in effect
            // after the change.
            animation.ChangeDirection();
            Console.WriteLine($"after ChangeDirection: from {animation.GetTargetHeights().Item1} to {animation.GetTargetHeights().Item2}");

            Console.WriteLine("== SquareLayout");
            var square = new SquareLayout(Context);
            // The width is exactly 320 and the height at most 480, so the printed size shows how
            // the square layout settles the two.
            square.Measure(View.MeasureSpec.MakeMeasureSpec(320, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(480, MeasureSpecMode.AtMost));
            Console.WriteLine($"offered 320 x at most 480: measured {square.MeasuredWidth} x {square.MeasuredHeight}");
        }

        /// <summary>Three radio buttons, as a layout file lists them inside the group.</summary>
        private static SegmentedGroup AddButtons(SegmentedGroup group)
        {
            // Ids 100, 101 and 102 are fixed so that Check can pick a child by id and
            // PrintSelection can map the checked id back to an index.
            var titles = new[] { "One", "Two", "Three" };
            for (var i = 0; i < titles.Length; i++)
                group.AddView(new RadioButton(Context) { Id = 100 + i, Text = titles[i] });
            // UpdateBackground runs once all three children have been added; PrintGroup then reads
            // each child's background as a StateListDrawable.
            group.UpdateBackground();
            return group;
        }

        /// <summary>
        /// Selects both ways in turn: the group checks a child (a tap) or the binding is set (the
        /// view model); prints both sides after each step.
        /// </summary>
        private static void Selections(RadioGroup group, Func<int> get, Action<int> set, Func<int> changes)
        {
            PrintSelection("at first", group, get(), changes());
            // In order: taps on 0 and 2, the binding set to 1 and then -1, a tap on 1, the binding
            // set to 3 (past the last index, 2), a repeated tap on 1, and the binding set back to
            // 0.
            foreach (var (tap, index) in new[] { (true, 0), (true, 2), (false, 1), (false, -1), (true, 1), (false, 3), (true, 1), (false, 0) })
            {
                if (tap)
                    group.Check(group.GetChildAt(index).Id);
                else
                    set(index);
                PrintSelection(tap ? $"group checks child {index}" : $"binding set to {index}", group, get(), changes());
            }
        }

        private static void PrintSelection(string step, RadioGroup group, int selected, int changes)
        {
            // Finds the index of the child whose id equals CheckedRadioButtonId; the -1 default of
            // FirstOrDefault is printed when no child matches.
            var checkedIndex = Enumerable.Range(0, group.ChildCount).FirstOrDefault(i => group.GetChildAt(i).Id == group.CheckedRadioButtonId, -1);
            // One character per button, x for checked and . otherwise, so [.x.] means only the
            // middle button is checked.
            var buttons = string.Concat(Enumerable.Range(0, group.ChildCount).Select(i => ((RadioButton)group.GetChildAt(i)).Checked ? "x" : "."));
            Console.WriteLine($"{step}: binding {selected}, group's checked child {checkedIndex}, buttons [{buttons}], changes {changes}");
        }

        private static void PrintGroup(SegmentedGroup group)
        {
            // Labels by position fit the three children that AddButtons adds.
            var positions = new[] { "first", "middle", "last" };
            for (var i = 0; i < group.ChildCount; i++)
            {
                var child = (RadioButton)group.GetChildAt(i);
                var list = (StateListDrawable)child.Background;
                // The checked drawable is looked up by the state set holding only StateChecked,
                // and the unchecked one by the empty state set.
                var on = (GradientDrawable)list.GetStateDrawable(list.FindStateDrawableIndex(new[] { State.StateChecked }));
                var off = (GradientDrawable)list.GetStateDrawable(list.FindStateDrawableIndex(new int[0]));
                var text = child.TextColors;
                Console.WriteLine($"{positions[i],-6}   checked: {Describe(on)}");
                Console.WriteLine($"       unchecked: {Describe(off)}");
                // Text colors are read for the checked and pressed states with 0 as the fallback;
                // the default color serves as the unchecked one.
                Console.WriteLine($"         margins {Margins((ViewGroup.MarginLayoutParams)child.LayoutParameters)}, text checked " +
                    $"{new Color(text.GetColorForState(new[] { State.StateChecked }, 0))}, unchecked {new Color(text.DefaultColor)}, " +
                    $"pressed {new Color(text.GetColorForState(new[] { State.StatePressed }, 0))}");
            }
        }

        private static string Describe(Drawable drawable)
        {
            if (drawable is GradientDrawable shape)
            {
                // A shape with no fill color list prints none; otherwise the list's default color
                // is printed.
                var fill = shape.Color == null ? "none" : new Color(shape.Color.DefaultColor).ToString();
                var radii = shape.GetCornerRadii();
                // Per-corner radii, when present, are printed instead of the single CornerRadius;
                // the invariant culture keeps the decimal separator a point.
                var corners = radii == null ? $"radius {shape.CornerRadius}" : "radii " + string.Join(" ", radii.Select(r => r.ToString(CultureInfo.InvariantCulture)));
                var tint = shape.Tint == null ? "" : $", tint {new Color(shape.Tint.Value)}";
                return $"fill {fill}, border {shape.StrokeWidth}px {new Color(shape.StrokeColor)}, {corners}{tint}";
            }
            // Drawables that are not shapes print only their type name, and a null drawable prints
            // none.
            return drawable == null ? "none" : drawable.GetType().Name;
        }

        /// <summary>
        /// Prints left, top, right and bottom margins in that order.
        /// </summary>
        private static string Margins(ViewGroup.MarginLayoutParams margins)
            => $"{margins.LeftMargin},{margins.TopMargin},{margins.RightMargin},{margins.BottomMargin}";
    }
}
