using Plugin.Media;
using Plugin.Media.Abstractions;
using SellaLor.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    // What the three guarantor pages share: the townships of the chosen state, and a photo taken with its upload name.
    static class GuarantorPicker
    {
        public static void ShowTownships(Picker township, StateModel state, List<TownshipModel> townships)
        {
            if (state != null)
            {
                township.ItemsSource = townships.Where(x => x.stateid == state.stateid).ToList();
                township.IsEnabled = true;
            }
        }

        // { path, base64 of photoName + extension }, or null when no photo was taken
        public static async Task<string[]> TakePhoto(Image image, string photoName)
        {
            try
            {
                await CrossMedia.Current.Initialize();
                var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { PhotoSize = PhotoSize.Small, CompressionQuality = 60 });
                if (photo == null)
                {
                    return null;
                }
                image.Source = ImageSource.FromFile(photo.Path);
                string name = Convert.ToBase64String(Encoding.UTF8.GetBytes(photoName + Path.GetExtension(photo.Path)));
                return new[] { photo.Path, name };
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                return null;
            }
        }
    }
}
