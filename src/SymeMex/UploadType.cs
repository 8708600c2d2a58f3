/*
 * Kinds of upload, with audio and voice as separate entries.
 */
using Xamarin.Forms;

namespace SymeMex
{
    public enum UploadType
    {
        File,
        Photo,
        Video,
        Audio,
        Signature,
        Voice
    }
}
