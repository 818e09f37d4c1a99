/*
 * Backs a settlement screen where the user records proof-of-delivery photos for pending
 * consignments and marks them as delivered or returned. The constructor empties the app-wide
 * App.PodImages list, so each screen instance starts with no photos. The CapturePODImage command
 * asks for camera, storage-read and storage-write permission, then takes a photo or picks one from
 * the gallery and appends it to App.PodImages. It republishes that list through CaptureImage, and
 * for slot 1 it also shows the photo through ImageCaptured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Model;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace Booking_Delivery_App.ViewModel
{
    public class TSSettelementViewModel : BaseViewModel
    {
        private MediaFile PODCpture;

        /// <summary>
        /// Ignores null assignments, so once a preview has been set it cannot be cleared through
        /// this property.
        /// </summary>
        private ImageSource _imageUrl;
        public ImageSource ImageCaptured
        {
            get { return _imageUrl; }
            set
            {
                if (value != null)
                {
                    _imageUrl = value;
                    OnPropertyChanged("ImageCaptured");
                }
            }
        }
        /// <summary>
        /// Ignores null. After a capture it holds the same list object as App.PodImages, so it
        /// reflects every photo added since the constructor ran.
        /// </summary>
        private List<MediaFile> _image = null;
        public List<MediaFile> CaptureImage
        {
            get { return _image; }
            set
            {
                if (value != null)
                {
                    _image = value;
                    OnPropertyChanged("CaptureImage");
                }
            }
        }
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Only the LrNo of the first entry is read, to name captured photos.
        /// </summary>
        public List<Booking_Delivery_App.Model.TSSettlement> PendingPoddata { get; set; }

        /// <summary>
        /// Delivered starts checked and returned unchecked. The two setters are independent, so
        /// nothing here keeps them mutually exclusive.
        /// </summary>
        bool _deliveredChecked = true;
        bool _returnedChecked;
        /// <summary>
        /// Clearing App.PodImages here discards photos gathered by any earlier instance, so the
        /// view model must be built before any capture.
        /// </summary>
        public TSSettelementViewModel(INavigation navigation, List<Model.TSSettlement> data)
        {
            Navigation = navigation;
            PendingPoddata = data;
            App.PodImages.Clear();
        }

        /// <summary>
        /// Each read of this property builds a new Command. The parameter e selects the photo slot.
        /// </summary>
        public Xamarin.Forms.Command CapturePODImage
        {
            get => new Xamarin.Forms.Command(async (e) =>
            {
                // A null parameter converts to 0 and text such as "1" is parsed, while non-numeric
                // text throws. Only slot 1 drives the preview, but every slot still adds its photo
                // to the list.
                int i = Convert.ToInt32(e);
                // The result is compared with the button captions below, so both comparisons must
                // change with any caption change. Cancel matches neither and does nothing.
                string action = await Application.Current.MainPage.DisplayActionSheet("Title", "Cancel", "", "Take Photo", "Choose from Gallary");
                if(action == "Take Photo")
                {
                    // Each permission is requested only if the previous one was granted, so a
                    // refusal stops the chain and nothing is captured.
                    bool isgranted = await GlobleFunction.GetCameraPermission();
                    if (isgranted)
                        isgranted = await GlobleFunction.GetStorageReadPermission();
                    if (isgranted)
                        isgranted = await GlobleFunction.GetStorageWritePermission();
                    if (isgranted)
                    {
                        // Initialize is awaited before IsCameraAvailable and IsTakePhotoSupported
                        // are read.
                        await CrossMedia.Current.Initialize();

                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }

                        MediaFile file;
                        if (i == 1)
                        {
                            // The file is named from the first pending LrNo plus ".jpg". For an
                            // empty list the name is the default LrNo value followed by ".jpg".
                            // Photos are cropped, scaled to at most 1000 pixels and not saved to
                            // the album.
                            file = await CrossMedia.Current.TakePhotoAsync(
                                new StoreCameraMediaOptions
                                {
                                    CompressionQuality = 92,
                                    CustomPhotoSize = 50,
                                    PhotoSize = PhotoSize.Large,
                                    MaxWidthHeight = 1000,
                                    SaveMetaData = false,
                                    SaveToAlbum = false,
                                    Directory = "CAT_POD",
                                    AllowCropping = true,
                                    Name = PendingPoddata.Select(x => x.LrNo).FirstOrDefault() + ".jpg"
                                }).ConfigureAwait(true);
                        }
                        else
                        {
                            file = await CrossMedia.Current.TakePhotoAsync(
                                new StoreCameraMediaOptions
                                {
                                    CompressionQuality = 92,
                                    CustomPhotoSize = 50,
                                    PhotoSize = PhotoSize.Large,
                                    MaxWidthHeight = 1000,
                                    SaveMetaData = false,
                                    SaveToAlbum = false,
                                    Directory = "CAT_POD",
                                    AllowCropping = true,
                                    Name = PendingPoddata.Select(x => x.LrNo).FirstOrDefault() + ".jpg"
                                }).ConfigureAwait(true);
                        }

                        // A cancelled capture returns null, which leaves the list and preview
                        // unchanged.
                        if (file != null)
                        {
                            switch (i)
                            {
                                case 1:
                                    {
                                        // The lambda calls GetStream each time the image source
                                        // loads, so every load reads a fresh stream from the file.
                                        ImageCaptured = ImageSource.FromStream(() =>
                                        {
                                            return file.GetStream();
                                        });
                                        break;
                                    }
                            }
                            App.PodImages.Add(file);
                            // The same list reference is assigned each time. The setter still
                            // raises CaptureImage because the value is non-null.
                            CaptureImage = App.PodImages;
                        }
                    }
                }
                else if(action == "Choose from Gallary")
                {
                    bool isgranted = await GlobleFunction.GetCameraPermission();
                    if (isgranted)
                        isgranted = await GlobleFunction.GetStorageReadPermission();
                    if (isgranted)
                        isgranted = await GlobleFunction.GetStorageWritePermission();
                    if (isgranted)
                    {
                        await Plugin.Media.CrossMedia.Current.Initialize();
                        // The gallery path also requires a camera before picking, and it shows the
                        // same alert when no camera is found.
                        if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }
                        // The photo is picked with default options, so unlike a camera capture it
                        // is not renamed or resized here.
                        var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync();
                        if (file != null)
                        {
                            switch (i)
                            {
                                case 1:
                                    {
                                        ImageCaptured = ImageSource.FromStream(() =>
                                        {
                                            return file.GetStream();
                                        });
                                        break;
                                    }                            
                            }
                            App.PodImages.Add(file);
                            CaptureImage = App.PodImages;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Every assignment raises the change event, even when the value is unchanged.
        /// </summary>
        public bool Deliverd_Checked
        {
            get => _deliveredChecked;
            set
            {
                _deliveredChecked = value;
                OnPropertyChanged("Deliverd_Checked");
            }
        }

        public bool Returned_Checked
        {
            get => _returnedChecked;
            set { _returnedChecked = value; OnPropertyChanged("Returned_Checked"); }
        }
    }
}
