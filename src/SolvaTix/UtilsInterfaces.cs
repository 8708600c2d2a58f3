/*
 * Platform hooks for running an action on the UI thread, resizing a saved image, and moving
 * between screens or help pages.
 */
using System;

namespace SolvaTix
{
    public interface IDispatchOnUIThread
    {
        void Invoke(Action action);
    }

    interface IImage
    {
        bool ResizeAndSave(string originalPath, int maxPixels, string newPath);
    }

    public interface IScreenNavigation
    {
        void GoToScreen(SymeMex.Models.Screen screenToGoTo);
        void GoToHelp(HelpPage pageToGoTo);
    }
}
