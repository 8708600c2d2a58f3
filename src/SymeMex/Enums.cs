/*
 * Enums for how a submit message is chosen and where captured media comes from.
 */
namespace SymeMex
{
    public enum SubmitMessage
    {
        eDefault,
        eNone,
        eCustom
    }
    public enum SourceType
    {
        NoSelection,
        Camera,
        ImageLibrary,
        Microphone,
        Signature
    }
}
