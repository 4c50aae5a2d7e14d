// Stands in for the Images list of DevExpress.Utils.ImageCollection (DevExpress WinForms): images
// with their keys.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils
{
    public class ImageCollectionImages : IEnumerable<Image>
    {
        private readonly List<Image> _images = new List<Image>();
        private readonly List<string> _keys = new List<string>();

        public int Count => _images.Count;

        public Image this[int index] => _images[index];

        /// <summary>The key of each image, by index (empty when an image has none).</summary>
        public List<string> Keys => _keys;

        public int Add(Image image)
        {
            return AddCore(image, null);
        }

        public int Add(Image image, string key)
        {
            return AddCore(image, key ?? string.Empty);
        }

        private int AddCore(Image image, string key)
        {
            _images.Add(image);
            if (_keys.Count < _images.Count)
            {
                _keys.Add(key ?? string.Empty);
            }
            else if (key != null)
            {
                // A key named earlier by SetKeyName is kept unless a new one is given.
                _keys[_images.Count - 1] = key;
            }
            return _images.Count - 1;
        }

        public void Clear()
        {
            _images.Clear();
            _keys.Clear();
        }

        /// <summary>
        /// Names the image at an index. A designer names images from its resources; when those
        /// are missing, the name is kept for an image added later at that index.
        /// </summary>
        public void SetKeyName(int index, string key)
        {
            while (_keys.Count <= index)
            {
                _keys.Add(string.Empty);
            }
            _keys[index] = key ?? string.Empty;
        }

        public IEnumerator<Image> GetEnumerator()
        {
            return _images.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
