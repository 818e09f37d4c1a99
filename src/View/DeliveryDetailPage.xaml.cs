/*
 * Drives the delivery-detail screen for one pending LR record. It shows the LR id, lets the user
 * mark the record delivered or returned, collects receiver, payment and up to three photos, and
 * posts the result through RestService. The constructor creates one PodDetails object and shares
 * it with DeliveryDetailViewModel; the radio-button handlers and the save handler fill it in. The
 * three image handlers keep photos per slot in slotImages and gather them in CaptureImages, which
 * the delivered path uploads before the delivery record. A page config, requested but not awaited
 * during construction, decides whether the second and third photo slots are shown.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryDetailPage : ContentPage
    {
        /// <summary>
        /// Single record that the page's handlers build up and that the view model also receives,
        /// so values written by either side end up in the same object sent to the server.
        /// </summary>
        PodDetails podDetails;
        public DeliveryLrData PendingPoddata { get; set; }
        public DeliveryDetailViewModel ViewModel { get; set; }
        /// <summary>
        /// Photos to upload. It holds at most one file per slot because each image handler removes
        /// that slot's previous file before adding the new one. Its order follows when photos were
        /// added, not slot number.
        /// </summary>
        List<MediaFile> CaptureImages;
        /// <summary>
        /// Slot 0 belongs to captureImage, slot 1 to captureImage1 and slot 2 to captureImage2; a
        /// null entry means that slot has no photo yet.
        /// </summary>
        MediaFile[] slotImages = new MediaFile[3];
        /// <summary>
        /// InitializeComponent must run before any named control such as GCNo or PayType is
        /// touched, and podDetails must exist before the view model takes it. GetBookingPageConfig
        /// is async void, so it starts its request and returns at its first await; the rest of the
        /// constructor runs while the config is still loading.
        /// </summary>
        public DeliveryDetailPage(DeliveryLrData data)
        {
            podDetails = new PodDetails();
            CaptureImages = new List<MediaFile>();
            InitializeComponent();
            GetBookingPageConfig();
            PendingPoddata = data;
            GCNo.Text = data.LrId;
            if (data.ReportingDate.HasValue)
            {
                var Date = data.ReportingDate.Value;
            }
            // Preselects the first pay type and applies the same rule as
            // PayType_SelectedIndexChanged: the amount field shows only for "Cash", and for any
            // other type it is hidden and emptied.
            PayType.SelectedItem = PayType.ItemsSource[0];
            if (PayType.SelectedItem != null)
            {
                // GetSelectedPayTypeIdex looks up the item just chosen by its text, so for the
                // first item this yields 0.
                PayType.SelectedIndex = GetSelectedPayTypeIdex(PayType.ItemsSource, PayType.SelectedItem);
                if (PayType.SelectedItem.ToString() == "Cash")
                {
                    AmountStack.IsVisible = true;
                }
                else
                {
                    Amount.Text = "";
                    AmountStack.IsVisible = false;
                }
            }
            // The view model gets the same podDetails instance the save handler later fills and
            // sends.
            BindingContext = ViewModel = new DeliveryDetailViewModel(Navigation, data, podDetails);

        }

        /// <summary>
        /// Walks the list and returns the position of the first item whose text equals
        /// selectedItem's text. When nothing matches, the loop ends with i equal to the item count,
        /// for example 3 for a three-item list. Each item must be a string or the foreach cast
        /// throws.
        /// </summary>
        private int GetSelectedPayTypeIdex(IList itemsSource, object selectedItem)
        {
            int i = 0;
            foreach (string str in itemsSource)
            {
                if (str == selectedItem.ToString())
                {
                    return i;
                }
                i++;
            }
            return i;
        }

        /// <summary>
        /// Fills the fields common to both outcomes, then branches on the Status that the radio
        /// buttons set. Delivered uploads photos and then the record. Returned sends only the
        /// record with a reason. On success the page is popped; otherwise it stays open so the user
        /// can try again.
        /// </summary>
        private async void SaveLrEntry_Clicked(object sender, EventArgs e)
        {
            try
            {
                podDetails.LrHead_Rowid = PendingPoddata.PODRowId.ToString();
                podDetails.ClientCode = App.Company.ClientCode;
                // CreationDate.Value throws when CreationDate has no value, and the catch block
                // turns that into an error alert. Z is not a .NET custom format specifier, so it
                // is copied as a literal letter after the local time, with no conversion to UTC.
                string sDate = PendingPoddata.CreationDate.Value.ToString("yyyy-MM-dd'T'HH:mm:ssZ");
                podDetails.Creation_date = sDate;
                podDetails.Userid = App.Login.Id;
                if (App.SelectedCompany != null)
                { podDetails.Companyid = App.SelectedCompany.Id; }
                // The entry time is taken at the moment of saving, while Delivery_date comes from
                // the ReportingDate control.
                podDetails.Entry_date = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ssZ");
                if (App.SelectedBranch != null)
                { podDetails.Branchid = App.SelectedBranch.Id; }
                podDetails.Lrid = PendingPoddata.LrId;
                podDetails.Delivery_date = ReportingDate.Date.ToString("yyyy-MM-dd'T'HH:mm:ssZ");

                // If neither radio button has set Status, or it holds other text, neither branch
                // runs and the tap does nothing.
                if (podDetails.Status == "Delivered")
                {
                    if (ValidateDeliveredInput())
                    {
                        podDetails.Receiver = ReceiverName.Text;
                        podDetails.Rec_Mobile_No = MobileNo.Text;
                        podDetails.Remark = Remark.Text;
                        if (PayType.SelectedItem.ToString() != null)
                        { podDetails.PayType = PayType.SelectedItem.ToString();
                            // For non-cash pay types PaidAmount is empty, because the pay-type
                            // handlers clear Amount whenever they hide it.
                            podDetails.PaidAmount = Amount.Text;
                        }
                        podDetails.CaptureImage = CaptureImages;
                        podDetails.IsPODCreated = "1";
                        DependencyService.Get<IHud>().Show("Loading...");
                        RestService restservice = new RestService();
                        // The count travels with the images so the upload carries how many files
                        // are in CaptureImage.
                        podDetails.CaptureImagecount = CaptureImages.Count();
                        // Images are sent first, and the delivery record is saved only when the
                        // upload reports IsValid. A failed upload therefore leaves no delivery
                        // record from this tap.
                        var response = await restservice.SavePODImage(podDetails);
                        if (response.IsValid) {
                            var resp = await restservice.SaveDeliveryData(podDetails);
                            DependencyService.Get<IHud>().Dismiss();
                            // A positive PODRowid from the server is the only success signal; the
                            // returned id is shown to the user before the page closes.
                            if (resp.PODRowid > 0) {
                             await Application.Current.MainPage.DisplayAlert("Message", $" POD Id: {resp.PODRowid} Data Saved Successfully!!", "Ok");
                             await Navigation.PopAsync();
                            }
                            else
                                await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                        }
                        else
                        {
                            // On a failed upload the alert is shown first and the loading
                            // indicator is dismissed only after the user closes it.
                            await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                            DependencyService.Get<IHud>().Dismiss(); }
                    }
                }
                else if (podDetails.Status == "Returned")
                {
                    if (ValidateReturnedInput())
                    {
                        // Returned records upload no images and mark IsPODCreated as "0", unlike
                        // the delivered path's "1".
                        podDetails.IsPODCreated = "0";
                        podDetails.Remark = Remarks.Text;
                        if (Reasons.SelectedItem.ToString() != null)
                        { podDetails.Return_Reson = Reasons.SelectedItem.ToString(); }
                        DependencyService.Get<IHud>().Show("Loading...");
                        RestService restservices = new RestService();
                        var response = await restservices.SaveDeliveryData(podDetails);
                        // Same success rule as the delivered path: a positive PODRowid pops the
                        // page, anything else leaves it open.
                        if (response.PODRowid > 0) {
                            DependencyService.Get<IHud>().Dismiss();
                            await Application.Current.MainPage.DisplayAlert("Message", "Data Saved", "Ok");
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Message", "Failed to Save", "Ok");
                            DependencyService.Get<IHud>().Dismiss();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Dismiss runs even when the exception came before the indicator was shown, such
                // as a missing CreationDate.
                await Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                System.Diagnostics.Debug.WriteLine(@"\tERROR {0}", ex.Message);
                DependencyService.Get<IHud>().Dismiss();
            }
        }

        /// <summary>
        /// The alerts are not awaited, so the method returns false at once while the message is
        /// still showing. It requires a delivery date not later than now and at least one photo in
        /// any of the three slots.
        /// </summary>
        public bool ValidateDeliveredInput()
        {
            DeliveryDetailViewModel viewmodal = BindingContext as DeliveryDetailViewModel;
            if (ReportingDate.Date > DateTime.Now)
            {
                Application.Current.MainPage.DisplayAlert("Message", $"Please select proper delivery date!!", "Ok");
                return false;
            }
            else if (((CaptureImages == null) || !(CaptureImages.Count > 0)))
            {
                Application.Current.MainPage.DisplayAlert("Message", $"Please Upload Image!!", "Ok");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returned saves need a chosen reason; SaveLrEntry_Clicked reads Reasons.SelectedItem
        /// right after this passes.
        /// </summary>
        public bool ValidateReturnedInput()
        {
            if (Reasons.SelectedItem == null)
            {
                Application.Current.MainPage.DisplayAlert("Message", $"Please Select Return Reason!!", "Ok");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Status takes the button's Content text. Save compares it with exactly "Delivered" or
        /// "Returned", so the buttons' Content must match those words.
        /// </summary>
        private void Returned_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            podDetails.Status = radioButton.Content.ToString();
        }
        private void Deliverd_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            podDetails.Status = radioButton.Content.ToString();
        }

        /// <summary>
        /// Hiding the amount also clears it, so a value typed under "Cash" is not sent after
        /// switching to another pay type.
        /// </summary>
        private void PayType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PayType.SelectedItem != null)
            {
                if (PayType.SelectedItem.ToString() == "Cash")
                {
                    AmountStack.IsVisible = true;
                }
                else {
                    Amount.Text = "";
                    AmountStack.IsVisible = false;
                }
            }
        }
        /// <summary>
        /// Posts a GetConfig request for the company's client code. Success means res.Result above
        /// 0, with a JSON list of PageConfig entries in dataOutPacket[0]. The loading indicator
        /// covers the whole call and is dismissed on both outcomes.
        /// </summary>
        private async void GetBookingPageConfig()
        {

            var values = new Dictionary<string, string>
            {
                {"Type",  "GetConfig" },
                {"ClientCode", App.Company.ClientCode },
            };
            DependencyService.Get<IHud>().Show("Loading...");
            RestService restservice = new RestService();
            var res = await restservice.GetBookingPageConfig(values);
            if (res.Result > 0)
            {
                // Only the first packet is read; a null result skips the loop and leaves every
                // control as defined in XAML.
                var oPageConfigList = JsonConvert.DeserializeObject<List<PageConfig>>(res.dataOutPacket[0]);
                if (oPageConfigList != null)
                {
                    foreach (PageConfig o in oPageConfigList)
                    {
                        switch (o.Control_Name)
                        {
                            // One flag shows or hides both extra slots together: their buttons,
                            // previews and required markers. Any other Control_Name is ignored.
                            case "MultipleImgBtn":
                                captureImage1.IsVisible = o.Visible;
                                captureImage2.IsVisible = o.Visible;
                                redstar2.IsVisible = o.Visible;
                                redstar1.IsVisible = o.Visible;
                                PODImage1.IsVisible = o.Visible;
                                PODImage2.IsVisible = o.Visible;
                                break;
                            default:
                                break;
                        }

                    }

                }
            }
            else
            {
                await DisplayAlert("Error!", "Fail to load response, contact admin!!", "Okay");

            }
            DependencyService.Get<IHud>().Dismiss();

        }

        /// <summary>
        /// Handles slot 0. It asks for camera or gallery, checks permissions and camera support,
        /// stores the file in slotImages[0] and shows it in captureImage.
        /// </summary>
        private async void PODImage_Clicked(object sender, EventArgs e)
        {
            MediaFile file;
            // DisplayActionSheet returns the tapped button's text, or "Cancel". Anything other
            // than the two option texts falls to default and leaves the slot unchanged.
            string action = await Application.Current.MainPage.DisplayActionSheet("Title", "Cancel", "", "Take Photo", "Choose from Gallary");
            switch (action)
            {
                case "Take Photo":

                    // The permissions are awaited in order and && stops at the first refusal, so a
                    // denied camera permission skips the storage prompts and the handler ends
                    // without a message.
                    if (await GlobleFunction.GetCameraPermission() &&
                        await GlobleFunction.GetStorageReadPermission() &&
                        await GlobleFunction.GetStorageWritePermission())
                    {
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }
                        // PhotoSize.MaxWidthHeight with 1000 limits the longer side to 1000
                        // pixels. The file name is the LrId plus ".jpg", and slots 1 and 2 use
                        // "_1.jpg" and "_2.jpg".
                        file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            CompressionQuality = 92,
                            CustomPhotoSize = 50,
                            PhotoSize = PhotoSize.MaxWidthHeight,
                            MaxWidthHeight = 1000,
                            SaveMetaData = false,
                            Directory = "CAT_POD",
                            AllowCropping = true,
                            Name = PendingPoddata.LrId + ".jpg",
                            SaveToAlbum = false

                        }).ConfigureAwait(true);

                        if (file != null)
                        {
                            // ConfigureAwait(true) keeps this continuation on the UI thread, where
                            // Source may be set. The lambda opens a fresh stream each time the
                            // image loads.
                            captureImage.Source = ImageSource.FromStream(() =>
                            {
                                return file.GetStream();
                            });
                            // The slot's old file is removed before the new one is added; on first
                            // use the slot is null and Remove finds nothing. Example: slot 1 gets
                            // a, then slot 0 gets b, then slot 1 gets c, so the list goes [a],
                            // [a,b], [b,c].
                            CaptureImages.Remove(slotImages[0]);
                            CaptureImages.Add(slotImages[0] = file);
                        }
                    }

                    break;
                case "Choose from Gallary":
                    if (await GlobleFunction.GetCameraPermission() &&
                        await GlobleFunction.GetStorageReadPermission() &&
                        await GlobleFunction.GetStorageWritePermission())
                    {
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }
                        else
                        {
                            // A gallery pick sets no name or directory, so the file is not renamed
                            // after the LrId as camera shots are.
                            file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                            {
                                CompressionQuality = 92,
                                CustomPhotoSize = 50,
                                PhotoSize = PhotoSize.MaxWidthHeight,
                                MaxWidthHeight = 1000,
                                SaveMetaData = false
                            });

                            if (file != null)
                            {
                                captureImage.Source = ImageSource.FromStream(() =>
                                {
                                    return file.GetStream();
                                });
                                // Same replace-then-add step as the camera branch, so choosing
                                // from the gallery replaces a camera photo in this slot.
                                CaptureImages.Remove(slotImages[0]);
                                CaptureImages.Add(slotImages[0] = file);
                            }
                        }

                    }
                    break;

                default:
                    file = null;
                    break;
            }
        }

        /// <summary>
        /// Same flow as PODImage_Clicked but for slot 1 and captureImage1. This slot is reachable
        /// only when the page config makes its controls visible.
        /// </summary>
        private async void PODImage1_Clicked(object sender, EventArgs e)
        {
            MediaFile file;
            string action = await Application.Current.MainPage.DisplayActionSheet("Title", "Cancel", "", "Take Photo", "Choose from Gallary");
            switch (action)
            {
                case "Take Photo":

                    if (await GlobleFunction.GetCameraPermission() &&
                        await GlobleFunction.GetStorageReadPermission() &&
                        await GlobleFunction.GetStorageWritePermission())
                    {
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }
                        file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            CompressionQuality = 92,
                            CustomPhotoSize = 50,
                            PhotoSize = PhotoSize.MaxWidthHeight,
                            MaxWidthHeight = 1000,
                            SaveMetaData = false,
                            Directory = "CAT_POD",
                            AllowCropping = true,
                            Name = PendingPoddata.LrId + "_1.jpg",
                            SaveToAlbum = false

                        }).ConfigureAwait(true);

                        if (file != null)
                        {
                            captureImage1.Source = ImageSource.FromStream(() =>
                            {
                                return file.GetStream();
                            });
                            // Keeps one file for slot 1. Replacing it moves the new file to the
                            // end of CaptureImages.
                            CaptureImages.Remove(slotImages[1]);
                            CaptureImages.Add(slotImages[1] = file);
                        }
                    }

                    break;
                case "Choose from Gallary":
                    if (await GlobleFunction.GetCameraPermission() &&
                        await GlobleFunction.GetStorageReadPermission() &&
                        await GlobleFunction.GetStorageWritePermission())
                    {
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }
                        else
                        {
                            file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                            {
                                CompressionQuality = 92,
                                CustomPhotoSize = 50,
                                PhotoSize = PhotoSize.MaxWidthHeight,
                                MaxWidthHeight = 1000,
                                SaveMetaData = false
                            });

                            // A null file means the picker was cancelled; the slot and its preview
                            // keep their previous photo.
                            if (file != null)
                            {
                                captureImage1.Source = ImageSource.FromStream(() =>
                                {
                                    return file.GetStream();
                                });
                                CaptureImages.Remove(slotImages[1]);
                                CaptureImages.Add(slotImages[1] = file);
                            }
                        }

                    }
                    break;

                default:
                    file = null;
                    break;
            }
        }

        /// <summary>
        /// Same flow for slot 2, tied to captureImage2 and the "_2.jpg" camera file name.
        /// </summary>
        private async void PODImage2_Clicked(object sender, EventArgs e)
        {
            MediaFile file;
            string action = await Application.Current.MainPage.DisplayActionSheet("Title", "Cancel", "", "Take Photo", "Choose from Gallary");
            switch (action)
            {
                case "Take Photo":

                    if (await GlobleFunction.GetCameraPermission() &&
                        await GlobleFunction.GetStorageReadPermission() &&
                        await GlobleFunction.GetStorageWritePermission())
                    {
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }
                        file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            CompressionQuality = 92,
                            CustomPhotoSize = 50,
                            PhotoSize = PhotoSize.MaxWidthHeight,
                            MaxWidthHeight = 1000,
                            SaveMetaData = false,
                            Directory = "CAT_POD",
                            AllowCropping = true,
                            Name = PendingPoddata.LrId + "_2.jpg",
                            SaveToAlbum = false

                        }).ConfigureAwait(true);

                        if (file != null)
                        {
                            captureImage2.Source = ImageSource.FromStream(() =>
                            {
                                return file.GetStream();
                            });
                            // Removes this slot's earlier file, if any, so CaptureImages never
                            // holds two photos for slot 2.
                            CaptureImages.Remove(slotImages[2]);
                            CaptureImages.Add(slotImages[2] = file);
                        }
                    }

                    break;
                case "Choose from Gallary":
                    if (await GlobleFunction.GetCameraPermission() &&
                        await GlobleFunction.GetStorageReadPermission() &&
                        await GlobleFunction.GetStorageWritePermission())
                    {
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }
                        else
                        {
                            file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                            {
                                CompressionQuality = 92,
                                CustomPhotoSize = 50,
                                PhotoSize = PhotoSize.MaxWidthHeight,
                                MaxWidthHeight = 1000,
                                SaveMetaData = false
                            });

                            if (file != null)
                            {
                                captureImage2.Source = ImageSource.FromStream(() =>
                                {
                                    return file.GetStream();
                                });
                                CaptureImages.Remove(slotImages[2]);
                                CaptureImages.Add(slotImages[2] = file);
                            }
                        }

                    }
                    break;

                // Cancel or any unlisted action leaves CaptureImages and the preview untouched.
                default:
                    file = null;
                    break;
            }
        }
    }
}
