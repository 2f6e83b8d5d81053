/*
 * Runs an ImageProcessor's target-image update on a BackgroundWorker while the UI thread keeps
 * using the processor through this wrapper. The nested MyImageProcessor turns UpdateTargetImage
 * into RunWorkerAsync and brackets the real work with readyEvent. Setters such as TargetDepth,
 * ColorMatrix and OriginalImage first call Sync to cancel and drain any running update before they
 * change the processor. Processor events arrive on whatever thread raised them and are re-posted
 * to the owner control's thread before reaching subscribers. Results are copied into fields by
 * UpdateFields, so several getters return that copy instead of reading the processor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using ColorLib;
using System.Threading;


namespace RyijyApp
{
    class AsyncImageProcessor
    {
        private MyImageProcessor ip;
        /// <summary>
        /// Shared with MyImageProcessor, which attaches DoWork and RunWorkerCompleted; this class
        /// only cancels the worker and checks IsBusy.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();

        private EventHandler ResetEvent;
        private EventHandler ColorsChangedEvent;
        private Control owner;

        private int targetDepthColors;
        private ColorHistogram targetHistogram = new ColorHistogram();
        private Bitmap targetImage;
        private int scaledColors;
        private int targetDepth;
        private int removedColors;
        private ColorMatrix colorMatrix;
        private double diversityFactor;

        public AsyncImageProcessor(Control ownerControl)
        {
            // The processor must be built with this same worker before its initial values are
            // cached below.
            ip = new MyImageProcessor(worker);
            targetDepth = ip.TargetDepth;
            removedColors = ip.RemovedColors;
            diversityFactor = ip.DiversityFactor;

            owner = ownerControl;

            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);

            ip.ResetHandler += new EventHandler(ip_ResetHandler);
            ip.ColorsChanged += new EventHandler(ip_ColorsChanged);
            
        }

       
        #region Event Proxys
        /// <summary>
        /// Refreshes the cached fields on the raising thread, then re-enters itself on the owner's
        /// thread. There UpdateFields runs again and subscribers are called with this wrapper as
        /// sender, not the processor.
        /// </summary>
        void ip_ColorsChanged(object sender, EventArgs e)
        {
            UpdateFields();
            if (owner.InvokeRequired)
            {
                // BeginInvoke posts the notice without waiting for the UI thread, which may be
                // blocked in Sync waiting on readyEvent. The notice is dropped once cancellation
                // has been requested.
                if (!worker.CancellationPending)
                    owner.BeginInvoke(new EventHandler(ip_ColorsChanged), new object[] { sender, e });
            }
            else
            {
                if (ColorsChangedEvent != null)
                    ColorsChangedEvent(this, EventArgs.Empty);
            }
        }

        void ip_ResetHandler(object sender, EventArgs e)
        {
            if (owner.InvokeRequired)
            {
                // Posted without waiting, as in ip_ColorsChanged.
                if (!worker.CancellationPending)
                    owner.BeginInvoke(new EventHandler(ip_ResetHandler), new object[] { sender, e });
            }
            else
            {
                if (ResetEvent != null)
                    ResetEvent(this, e);
            }
        }
        #endregion

        #region Properties
        public ColorHistogram TargetHistogram
        {
            get { return targetHistogram; }
        }

        public CustomPalette CustomColorPalette
        {
            get { return ip.CustomColorPalette; }
            set { ip.CustomColorPalette = value; }
        }

        public ColorPicker.DistanceMode ColorDistanceMode
        {
            get { return ip.ColorDistanceMode; }
            set { ip.ColorDistanceMode = value; }
        }

        public event EventHandler ResetHandler
        {
            add { ResetEvent += value; }
            remove { ResetEvent -= value; }
        }

        public int TargetDepthColors
        {
            get { return targetDepthColors; }
        }

        public Bitmap TargetImage
        {
            get { return targetImage; }
        }

        public RyijyProp RyijyProperties
        {
            get
            {
                return ip.RyijyProperties;
            }
            set
            {
                ip.RyijyProperties = value;
            }
        }
        public int TargetColors
        {
            get
            {
                return targetHistogram.Count;
            }

        }

        public int OriginalColors
        {
            get { return ip.OriginalColors; }
        }

        public int ScaledColors
        {
            get { return scaledColors; }
        }

        /// <summary>
        /// Blocks the UI thread until no update is running. CancelAsync sets the flag the worker
        /// polls, and WaitOne waits until DoWork has finished. The DoEvents loop is still needed
        /// because IsBusy only turns false after RunWorkerCompleted has been handled through the
        /// message loop. Posted ColorsChanged or Reset notices may also run inside that loop.
        /// </summary>
        private void Sync()
        {
            if (worker.IsBusy)
            {
                if (!worker.CancellationPending) worker.CancelAsync();
                ip.readyEvent.WaitOne();
                while (worker.IsBusy) Application.DoEvents();
            }
        }

        public int TargetDepth
        {
            get
            {
                return ip.TargetDepth;
            }
            set
            {
                Sync();
                ip.TargetDepth = value;
            }
        }

        public int MaxRemovedColors
        {
            get { return ip.MaxRemovedColors; }
        }

        public int MinRemovedColors
        {
            get { return ip.MinRemovedColors; }
        }

        public int RemovedColors
        {
            get
            {
                return removedColors;
            }
            set
            {
                // An unchanged value returns at once, without cancelling the running update.
                if (value != ip.RemovedColors)
                {
                    Sync();
                    ip.RemovedColors = value;
                }
            }
        }

        public ColorMatrix ColorMatrix { get
            {
                return colorMatrix;
            }
            set
            {
                Sync();
                ip.ColorMatrix = value;
            }
        }

        public event EventHandler ColorsChanged
        {
            add { ColorsChangedEvent += value; }
            remove { ColorsChangedEvent -= value; }
        }

        public double DiversityFactor { get
            {
                return diversityFactor;
            }
            set
            {
                Sync();
                ip.DiversityFactor = value;
            }
        }
        #endregion

        public void Reset()
        {
            Sync();
            ip.Reset();
        }

        /// <summary>
        /// Copies the processor's results into the fields returned by TargetHistogram,
        /// TargetColors, TargetImage, ScaledColors, ColorMatrix, DiversityFactor and RemovedColors.
        /// </summary>
        private void UpdateFields()
        {
            diversityFactor = ip.DiversityFactor;
            colorMatrix = ip.ColorMatrix;
            removedColors = ip.RemovedColors;
            targetDepth = ip.TargetDepth;
            scaledColors = ip.ScaledColors;
            targetImage = ip.TargetImage;
            targetHistogram = ip.TargetHistogram;
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        public Bitmap OriginalImage { get
            {
                return ip.OriginalImage;
            }
            set
            {
                Sync();
                ip.OriginalImage = value;
            }
        }

        public void ResizeImage(int w, int h)
        {
            Sync();
            ip.ResizeImage(w, h);
            // Refreshes the fields right after the call instead of relying on a ColorsChanged
            // notice.
            UpdateFields();
        }

        class MyImageProcessor : ImageProcessor
        {
            /// <summary>
            /// Starts signalled, so Sync does not block before any update has run. DoWork clears it
            /// on entry and sets it again on exit.
            /// </summary>
            public ManualResetEvent readyEvent = new ManualResetEvent(true);
            BackgroundWorker worker;
            public MyImageProcessor(BackgroundWorker w)
            {
                worker = w;
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                // Needed for the CancelAsync call in Sync; without it CancelAsync throws
                // InvalidOperationException.
                worker.WorkerSupportsCancellation = true;
            }

            private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
            }

            private void worker_DoWork(object sender, DoWorkEventArgs e)
            {
                readyEvent.Reset();
                base.UpdateTargetImage();
                // A cancelled run still stores TargetImage as the result and then sets readyEvent,
                // so Sync is released in both cases.
                if (worker.CancellationPending) e.Cancel = true;
                e.Result = TargetImage;
                readyEvent.Set();
            }


            /// <summary>
            /// Moves each update request from the base class onto the worker thread. RunWorkerAsync
            /// throws if the worker is still busy, so the setters call Sync first.
            /// </summary>
            public override void UpdateTargetImage()
            {
                worker.RunWorkerAsync();
            }

            /// <summary>
            /// Gives the base class's cancellation check the flag that CancelAsync sets.
            /// </summary>
            protected override bool IsUpdateCancelled()
            {
                return worker.CancellationPending;
            }
        }
    }
}
