namespace Booking_Delivery_App.Interfaces
{
    // the phone's speech recogniser, given by the platform through DependencyService; it sends what it heard as
    // MessagingCenter "STT" (ISpeechToText, string) and then "Final" (ISpeechToText)
    public interface ISpeechToText
    {
        /// <summary>
        /// Results arrive only as MessagingCenter messages, so subscribe before calling.
        /// </summary>
        void StartSpeechToText();
    }
}
