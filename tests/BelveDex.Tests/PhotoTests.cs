using Xunit;

namespace BelveDex.Tests
{
    public class PhotoTests
    {
        [Fact]
        public void GridShowsSquareAlbumsAndPagesToTheEnd()
        {
            using (var handset = User.ToHome())
            {
                string grid = handset.Do("tap photobutton", "screen");
                // Albums are drawn as squares: a 112x61 picture at 1080x1080.
                Assert.Contains("row 0\n        squareimageview imaB bitmap 112x61 size 1080x1080\n        TextView tepatitlo \"Mondi\"", grid);
                // Two scrolls reach the end: 12 albums, rows 0 to 11.
                string end = handset.Do("scroll gridView", "scroll gridView", "screen");
                Assert.Contains("row 11\n        squareimageview imaB bitmap 101x61", end);
                Assert.DoesNotContain("row 12", end);
            }
        }

        [Fact]
        public void ViewerSwipesThroughThePicturesAndWrapsAround()
        {
            using (var handset = User.ToHome())
            {
                Assert.Contains("PhotoView imageViewPic bitmap 112x61", handset.Do("tap photobutton", "item gridView 0", "screen"));
                // The album holds three pictures, 61, 62 and 63 pixels high, and wraps both ways.
                // Right from the first gives the last, and left from the last gives the first.
                Assert.Contains("PhotoView imageViewPic bitmap 112x63", handset.Do("swipe right", "screen"));
                Assert.Contains("PhotoView imageViewPic bitmap 112x61", handset.Do("swipe left", "screen"));
                Assert.Contains("PhotoView imageViewPic bitmap 112x62", handset.Do("swipe left", "screen"));
                Assert.Contains("PhotoView imageViewPic bitmap 112x61", handset.Do("swipe left", "swipe left", "screen"));
            }
        }

        [Fact]
        public void AnAlbumThatCannotLoadClosesTheViewer()
        {
            using (var handset = User.ToHome())
            {
                // The network goes off after the grid has loaded, so only the album request fails
                // and the viewer falls back to the grid.
                Assert.Contains("toast: Error 40123 : Error loading album", handset.Do("tap photobutton", "network off", "item gridView 0"));
                Assert.Contains("GridView gridView", handset.Do("screen"));
            }
        }
    }
}
