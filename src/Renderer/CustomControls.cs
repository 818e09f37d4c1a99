/*
 * Thin subclasses of Xamarin.Forms controls. Apart from CustomPicker, none adds any behaviour;
 * each only gives its variant a distinct type that styles or platform code can target.
 */
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Booking_Delivery_App.Renderer
{
   public class MyButton  : Button
    {
        public MyButton()
        {
        }
    }

    public class LoginEntry : Entry
    {
        public LoginEntry()
        {

        }
    }

    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {

        }
    }

    public class BorderlessAutoSuggestBox : dotMorten.Xamarin.Forms.AutoSuggestBox
    {
        public BorderlessAutoSuggestBox()
        {
        }
    }


    public class BorderlessPicker : Picker
    {
        public BorderlessPicker()
        {

        }
    }
    public class Appshell : Shell
{
    public Appshell()
    {
    }
}

    public class CustomPicker : Picker
    {
        /// <summary>
        /// Registers Icon as a bindable string that defaults to empty and binds one way, so
        /// bindings push values into the picker but never write them back.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(
          "Icon",
            typeof(string),
            typeof(CustomPicker),
            string.Empty,
           BindingMode.OneWay);

        public string Icon
        {
            get
            {
                return (string)GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public CustomPicker()
        {

        }
    }
}
