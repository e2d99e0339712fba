using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Properties
{
    /// <summary>
    /// Lets the user choose one image of a resource set. Each item of ListViewImages has the
    /// image's resource key as ImageKey; OK is enabled while an item is selected.
    /// </summary>
    public partial class FormShowImages : Form
    {
        private readonly Dictionary<string, Image> _images = new Dictionary<string, Image>();

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="resourceManager">resources whose images are shown</param>
        /// <param name="imageSize">size of the shown images</param>
        /// <param name="selectedKey">key of the image selected at the start</param>
        /// <param name="showText">true: each image is captioned with its key</param>
        /// <param name="keys">keys of the images to show, in this order; null or empty: all images, by key</param>
        public FormShowImages(ResourceManager resourceManager, Size imageSize, string selectedKey, bool showText, List<string> keys)
        {
            InitializeComponent();

            if (!DesignMode)
            {
                Ac.Mui.Localization.SetControlsText(this);
            }

            if (resourceManager != null)
            {
                ResourceSet resourceSet = resourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
                if (resourceSet != null)
                {
                    foreach (DictionaryEntry entry in resourceSet)
                    {
                        Image image = entry.Value as Image;
                        if (image != null)
                        {
                            _images[entry.Key.ToString()] = image;
                        }
                    }
                }
            }

            // An image list holds images of at most 256 x 256.
            if (imageSize.Width > 0 && imageSize.Height > 0)
            {
                imageListImages.ImageSize = new Size(Math.Min(imageSize.Width, 256), Math.Min(imageSize.Height, 256));
            }

            IEnumerable<string> shownKeys = (keys != null && keys.Count > 0)
                ? keys.Where(k => k != null && _images.ContainsKey(k)).Distinct()
                : _images.Keys.OrderBy(k => k, StringComparer.Ordinal);

            foreach (string key in shownKeys)
            {
                imageListImages.Images.Add(key, _images[key]);
                ListViewItem item = ListViewImages.Items.Add(showText ? key : string.Empty, key);
                item.Name = key;
                if (key == selectedKey)
                {
                    item.Selected = true;
                    item.Focused = true;
                }
            }
            buttonOK.Enabled = ListViewImages.SelectedItems.Count == 1;
        }

        /// <summary>
        /// The selected image, as the resource set holds it; null when none is selected.
        /// </summary>
        public Image GetImage()
        {
            if (ListViewImages.SelectedItems.Count == 0)
            {
                return null;
            }
            Image image;
            return _images.TryGetValue(ListViewImages.SelectedItems[0].ImageKey, out image) ? image : null;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (ListViewImages.SelectedItems.Count > 0)
            {
                ListViewImages.SelectedItems[0].EnsureVisible();
            }
        }

        private void ListViewImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = ListViewImages.SelectedItems.Count == 1;
        }
    }
}
