/*
 * An MvvmCross activity presentation attribute that adds no members.
 */
using MvvmCross.Droid.Views.Attributes;


namespace Telrotec.Utils.Droid.Attributes
{
    public class MvxRootActivityPresentationAttribute : MvxActivityPresentationAttribute
    {
    }
}
