/*
 * Shows the photos of the album and actor named in the query string, and snaps the horizontal
 * scroll viewer to 510-pixel page boundaries. ManipulationStarted records the start offset.
 * MouseMove widens the lowest and highest offsets seen during the drag. ManipulationCompleted
 * either leaves a fast continuing flick alone, or runs a 60-per-second timer that steps the offset
 * toward the nearest boundary in the drag direction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Threading;

namespace Fentevan
{
    public partial class PhotoPage : PhoneApplicationPage
    {
        private Fentevan.ViewModel.PhotosViewModel ViewModel { get; set; }
        public PhotoPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Both keys are required; the QueryString indexer throws if either is missing.
            string albumId = NavigationContext.QueryString["AlbumId"];
            string actorId = NavigationContext.QueryString["ActorId"];
            // A new view model is built on every navigation to the page, including back
            // navigation.
            ViewModel = new Fentevan.ViewModel.PhotosViewModel(actorId, albumId);
            DataContext = ViewModel;
        }

        private void ScrollViewer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            const int frameRate    = 60;
            const int touchMinStep = 20;
            const int width        = 510;
            ScrollViewer scrollViewer = sender as ScrollViewer;
            int maxHOffset  = (int)scrollViewer.ScrollableWidth;
            int curHOffset  = (int)scrollViewer.HorizontalOffset;
            int touchShift  = (int)e.TotalManipulation.Translation.X;
            // The cast applies before the division, turning pixels per second into pixels per
            // frame; for example -1800 px/s gives -30 per tick.
            int velocity    = (int)e.FinalVelocities.LinearVelocity.X / frameRate;
            // Skips snapping when the drag moved below its start offset and the flick is still
            // faster than 20 px per frame in the negative direction, or the mirror case upward.
            if ((leftOffset < startOffset && velocity < -touchMinStep)
                || (rightOffset > startOffset && velocity > touchMinStep))
            {
                return;
            }
            int finalOffset = 0;            
            if (touchShift > 0)
            {
                // Sets a minimum step of 20 px per tick, so snapping never crawls.
                velocity    = velocity < touchMinStep ? touchMinStep : velocity;
                // A positive shift snaps back to the start of the current page; for example offset
                // 700 gives (700 / 510) * 510 = 510.
                finalOffset = (curHOffset / width) * width;
            }
            else if (touchShift < 0)
            {
                velocity = velocity > -touchMinStep ? -touchMinStep : velocity;
                // A negative shift snaps to the next page boundary; for example offset 700 gives
                // (1 + 1) * 510 = 1020, and an exact boundary 510 gives 1020.
                finalOffset = ((curHOffset == 0 ? -1 : curHOffset) / width + 1) * width;
            }
            else
            {
                finalOffset = curHOffset;
            }

            // Clamps the target into the range 0 to ScrollableWidth.
            finalOffset = finalOffset <= 0 ? 0 : (finalOffset >= maxHOffset ? maxHOffset : finalOffset);
            scrollViewer.ScrollToHorizontalOffset(curHOffset);
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += (timerSender, timerArgs) =>
            {
                // Each tick moves the offset by minus velocity, so a positive velocity scrolls
                // toward lower offsets.
                curHOffset = (int)scrollViewer.HorizontalOffset - velocity;
                // Keeps stepping until the next step would reach or pass the target, then lands
                // exactly on it. With zero shift neither test holds, so the first tick jumps to
                // the target and stops.
                if ((touchShift > 0 && curHOffset > finalOffset)
                    || (touchShift < 0 && curHOffset < finalOffset))
                {
                    scrollViewer.ScrollToHorizontalOffset(curHOffset);
                }
                else
                {
                    scrollViewer.ScrollToHorizontalOffset(finalOffset);
                    timer.Stop();
                }
            };

            // One step per frame.
            timer.Interval = new TimeSpan(TimeSpan.TicksPerSecond / frameRate);
            timer.Start();
        }

        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            int curOffset = (int)scrollViewer.HorizontalOffset;
            // During a drag this records the lowest and highest offsets reached, which the flick
            // check above compares with startOffset.
            if (curOffset < leftOffset)
            {
                leftOffset = curOffset;
            }
            if (curOffset > rightOffset)
            {
                rightOffset = curOffset;
            }
        }

        private void ScrollViewer_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            int curOffset = (int)scrollViewer.HorizontalOffset;
            // All three marks are reset to the current offset at the start of each manipulation.
            leftOffset = curOffset;
            rightOffset = curOffset;
            startOffset = curOffset;
        }
        private int leftOffset;
        private int rightOffset;
        private int startOffset;
    }
}
