/*
 * Picks one photo through Xamarin.Essentials' MediaPicker, copies its stream into a byte array and
 * passes that to View.MyProfile.Galleryimage; the assembly attribute registers CameraGallery with
 * the Xamarin.Forms DependencyService as the implementation of the interface.
 */
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(ZaldaTia.CameraGallery))]
namespace ZaldaTia
{
    public interface ICameraGallery
    {
        void GalleryMedia();
    }

    // Picks a photo from the phone's gallery and hands its bytes to the profile page.
    public class CameraGallery : ICameraGallery
    {
        public async void GalleryMedia()
        {
            try
            {
                var photo = await MediaPicker.PickPhotoAsync();
                // A null result, with no photo chosen, ends the call quietly.
                if (photo == null)
                    return;
                using (var stream = await photo.OpenReadAsync())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    View.MyProfile.Galleryimage(memory.ToArray());
                }
            }
            catch (System.Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", ex.Message, "Ok");
            }
        }
    }
}
