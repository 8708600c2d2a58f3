/*
 * Both methods report success as a bool and hand the save or stats path back through an out
 * string.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SymeMex
{
    interface ISaveToLocation
    {
        bool GetSaveLocation(out string strLocation);
        bool GetStatsFileLocation(out string strLocation);
    }
}
