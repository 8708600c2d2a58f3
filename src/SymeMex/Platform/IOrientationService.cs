/*
 * Lets shared code lock the screen to landscape or portrait, and clear that choice.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SymeMex.Platform
{
    public interface IOrientationService
    {
        void Landscape();
        void Portrait();
        void Clear();
    }
}
