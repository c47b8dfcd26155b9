#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("Telrotec.Utils.Droid.Resource", IsApplication=false)]

namespace Telrotec.Utils.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public Resource()
		{
		}

		public class Attribute
		{
			
			// aapt resource value: 0x7f0a0000
			public static int sc_border_width = 2131361792;
			
			// aapt resource value: 0x7f0a0001
			public static int sc_corner_radius = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public static int sc_checked_background_color = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public static int sc_unchecked_background_color = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public static int sc_checked_text_color = 2131361796;
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public class Color
		{
			
			// aapt resource value: 0x7f0b0000
			public static int radio_button_selected_color = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public static int radio_button_unselected_color = 2131427329;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public class Dimension
		{
			
			// aapt resource value: 0x7f0c0000
			public static int radio_button_stroke_border = 2131492864;
			
			// aapt resource value: 0x7f0c0001
			public static int radio_button_conner_radius = 2131492865;
			
			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension()
			{
			}
		}
		
		public class Drawable
		{
			
			// aapt resource value: 0x7f0d0000
			public static int radio_checked = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public static int radio_unchecked = 2131558401;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public class Styleable
		{
			
			// aapt resource value: { 0x7f0a0000, 0x7f0a0001, 0x7f0a0002, 0x7f0a0003, 0x7f0a0004 }
			public static int[] SegmentedGroup = new int[] {
					2131361792,
					2131361793,
					2131361794,
					2131361795,
					2131361796};
			
			// aapt resource value: 0
			public static int SegmentedGroup_sc_border_width = 0;
			
			// aapt resource value: 1
			public static int SegmentedGroup_sc_corner_radius = 1;
			
			// aapt resource value: 2
			public static int SegmentedGroup_sc_checked_background_color = 2;
			
			// aapt resource value: 3
			public static int SegmentedGroup_sc_unchecked_background_color = 3;
			
			// aapt resource value: 4
			public static int SegmentedGroup_sc_checked_text_color = 4;
			
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591
