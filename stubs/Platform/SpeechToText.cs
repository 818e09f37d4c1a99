// Stand-in for the phone's speech recogniser (ISpeechToText): there is no microphone; the user types what was said
// through a "speech" Prompt (answered by the host or a test), handed on as the recogniser's MessagingCenter messages:
// "STT" with the text, then "Final".
using Booking_Delivery_App.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Xamarin.Forms.Dependency(typeof(Platform.SpeechToText))]

namespace Platform
{
    public class SpeechToText : ISpeechToText
    {
        public async void StartSpeechToText()
        {
            var text = await Prompt.Ask("speech", "Speak now", "The words heard (empty: nothing heard)");
            if (!string.IsNullOrEmpty(text)) MessagingCenter.Send<ISpeechToText, string>(this, "STT", text);
            MessagingCenter.Send<ISpeechToText>(this, "Final");
        }
    }
}
