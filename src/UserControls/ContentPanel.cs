using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OfficeDocs.UserControls
{
    /// <summary>
    /// One page of the XPS document on a white ground, scaled to the Width and Height it is given
    /// </summary>
    public class ContentPanel : Border
    {
        /// <summary>
        /// Draws the page into a bitmap at once, while its package is still open
        /// </summary>
        /// <param name="pageVisual">the page's FixedPage, already measured and arranged to the page size</param>
        public ContentPanel(Visual pageVisual)
        {
            Size pageSize = ((UIElement)pageVisual).RenderSize;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)pageSize.Width, (int)pageSize.Height,
                                                               96, 96, PixelFormats.Pbgra32);
            bitmap.Render(pageVisual);

            this.Background = Brushes.White;
            this.Child = new Image { Source = bitmap, Stretch = Stretch.Uniform };
        }
    }
}
