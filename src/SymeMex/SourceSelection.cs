/*
 * Maps media source types to their on-screen labels and back, and lists which sources each upload
 * type offers.
 */
using System;

namespace SymeMex
{
    public static class SourceSelection
    {
        /// <summary>
        /// Camera and ImageLibrary have labels; NoSelection and any other value give an empty
        /// string.
        /// </summary>
        public static string Label(this SourceType sourceType)
        {
            string retVal = string.Empty;

            switch (sourceType)
            {
                case SourceType.Camera:
                    retVal = "Take A Photo";
                    break;
                case SourceType.ImageLibrary:
                    retVal = "Choose An Image";
                    break;
                case SourceType.NoSelection:
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Audio and Voice offer only the microphone; Photo and every other type offer the camera
        /// and the image library.
        /// </summary>
        public static SourceType[] SourceOptions(this UploadType uploadType)
        {
            SourceType[] retVal;

            switch (uploadType)
            {
                case UploadType.Audio:
                case UploadType.Voice:
                    retVal = new SourceType[]{ SourceType.Microphone };
                    break;
                default:
                case UploadType.Photo:
                    retVal = new SourceType[]{ SourceType.Camera, SourceType.ImageLibrary };
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Reverse of Label: the first enum value whose label equals the text is returned, and text
        /// that matches no label gives NoSelection.
        /// </summary>
        public static SourceType SourceTypeEnum(string label)
        {
            foreach (SourceType item in Enum.GetValues(typeof(SourceType)))
            {
                if (label  == item.Label())
                    return item;
            }
            return SourceType.NoSelection;
        }
    }
}
