// Stand-in for Mono.Android's Android.Util, Android.Text and Android.Text.Method (names the app imports).
namespace Android.Util
{
    public interface IAttributeSet { }
}

namespace Android.Text
{
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod { }
}
