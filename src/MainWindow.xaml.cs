/*
 * Lets the user open a PowerPoint, Word or Excel file, has it converted to XPS, and shows each XPS
 * page as a fixed-size panel in a scrolling list under an ink canvas for drawing and erasing. The
 * static IsWritingMode flag decides who gets the mouse: pen, eraser, color and size buttons set
 * it, and the panning button clears it so drag-to-scroll takes over. Every change to the canvas's
 * strokes is pushed onto a CommandStack that serves the Undo and Redo commands. Zoom re-reads the
 * same XPS file at a new size, and a save writes the canvas as a bitmap into a dated snapshot
 * folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Input;
using Microsoft.Win32;
using OfficeDocs.UserControls;

namespace OfficeDocs
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //init undo stack
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The stack wraps the canvas's own stroke collection, so undo and redo act directly on
            // the strokes shown on screen.
            _cmdStack = new CommandStack(PictureInkCanvas.Strokes);
        }

        //点位信息
        DrawingAttributes inkSurfaceAttributes;

        //画笔属性
        Color currentStrokeColor = Colors.Black;
        
        //笔大小
        int currentStrokeSize = 10;

        //是否带写状态
        private static bool IsWritingMode = false;

        //Office 2 Xps File格式
        string xpsFilePath = string.Empty;

        /// <summary>
        /// Width and height of the last page panels built; zoom in and zoom out step from these,
        /// and 800 is also the width below which zoom out stops.
        /// </summary>
        int CurrentWidth = 800;

        int CurrentHeight = 600;

        #region undo & redo
        private CommandStack _cmdStack;
        /// <summary>
        /// Incremented on each mouse-up over the canvas while writing, and stamped on every
        /// recorded stroke change, so the changes from one gesture carry the same number.
        /// </summary>
        private int _editingOperationCount = 0;
        #endregion
        public MainWindow()
        {
            InitializeComponent();

            //声明画笔属性
            this.inkSurfaceAttributes = new DrawingAttributes();

            //绑定回撤函数
            CommandBinding undoCommandBinding = new CommandBinding(ApplicationCommands.Undo, OnExecutedCommands, OnCanExecutedCommands);
            // The Undo and Redo routed commands bring their standard key gestures, so Ctrl+Z and
            // Ctrl+Y reach OnExecutedCommands without extra key handling.
            this.CommandBindings.Add(undoCommandBinding);

            CommandBinding redoCommandBinding = new CommandBinding(ApplicationCommands.Redo, OnExecutedCommands, OnCanExecutedCommands);
            this.CommandBindings.Add(redoCommandBinding);


            //触发笔操作出发函数
            PictureInkCanvas.Strokes.StrokesChanged += new StrokeCollectionChangedEventHandler(Strokes_StrokesChanged);
            // Stroke changes go to the undo stack, while mouse-ups advance the gesture counter the
            // next recorded change will carry.
            PictureInkCanvas.MouseUp += new MouseButtonEventHandler(PictureInkCanvas_MouseUp);

            //check saving images dir
            if (!Directory.Exists(@"C:\daltaTiaConfig\Snapshots"))
            {
                Directory.CreateDirectory(@"C:\daltaTiaConfig\Snapshots");
            }

            // The date folder name follows the current culture's long date format.
            string dirName = DateTime.Now.ToLongDateString();

            if (!Directory.Exists(@"C:\daltaTiaConfig\Snapshots\" + dirName))
            {
                Directory.CreateDirectory(@"C:\daltaTiaConfig\Snapshots\" + dirName);
            }

            //check daltaTia.exe
            CheckFileExit();
        }


        private void CheckFileExit()
        {
            // The application shuts down if daltaTia.exe is not in its own directory.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "\\daltaTia.exe";

            if (!File.Exists(filePath))
            {
                Application.Current.Shutdown();
            }
        }


        /// <summary>
        /// 转换并显示office文档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.CheckFileExists = true;
            ofd.Filter = "PowerPoint Format (*.ppt,*.pptx)|*.ppt;*.pptx|Word Format (*.doc,*.docx)|*.doc;*.docx|Excel Format (*.xls,*.xlsx)|*.xls;*.xlsx";
            if (ofd.ShowDialog(this) == true)
            {
                // The previous XPS file is removed once a new file is chosen, before xpsFilePath
                // is overwritten, since afterwards its path is no longer known. A cancelled
                // dialog keeps it, so the pages on screen can still be zoomed.
                deleteXPSFile();

                string SourceDocumentFilePath = ofd.FileName;
                // The output path is the source path with ".xps" appended, e.g. "report.docx"
                // gives "report.docx.xps". It is passed by ref, so the converter may replace it
                // with the path it actually wrote.
                xpsFilePath = ofd.FileName + ".xps";

                PleaseWait pw = new PleaseWait();
                pw.Owner = this;
                // The wait window stays up only while the conversion call runs, since that call
                // blocks this thread.
                pw.Show();
                // Convert this Office file to XPS
                OfficeToXpsConversionResult result = OfficeToXps.ConvertToXps(SourceDocumentFilePath, ref xpsFilePath);
                pw.Close();

                // Only a successful conversion replaces the pages, and it does so at 800 by 600,
                // which also undoes any earlier zoom.
                if (result.Result == ConversionResult.OK)
                {
                    // Convert the XPS file to images and display
                    ConvertAndDisplay(xpsFilePath, 800, 600);
                }
            }
        }


        void deleteXPSFile()
        {
            // An empty path means nothing was converted yet. A file that cannot be deleted is
            // ignored, so closing and reopening never fail here.
            if (!string.IsNullOrEmpty(xpsFilePath))
            {
                try
                {
                    if (File.Exists(xpsFilePath))
                    {
                        File.Delete(xpsFilePath);
                    }
                }
                catch
                {

                }
            }
        }

        private void ConvertAndDisplay(string xpsPath, int iWidth, int iHeight)
        {
            // Zoom buttons call this before any document is open, so an empty or missing path must
            // leave the current pages and sizes untouched.
            if (string.IsNullOrEmpty(xpsPath) || !File.Exists(xpsPath))
            {
                return;
            }

            // Each call rebuilds all pages from the file, so old panels are removed first or every
            // zoom step would append another full copy.
            this.itemsControl.Items.Clear();

            //Open the XPS package, generate images for each page, and display them in our ItemsControl
            using (System.Windows.Xps.Packaging.XpsDocument xpsDoc =
                new System.Windows.Xps.Packaging.XpsDocument(xpsPath, System.IO.FileAccess.Read))
            {
                System.Windows.Documents.FixedDocumentSequence fdSeq = xpsDoc.GetFixedDocumentSequence();
                System.Windows.Documents.DocumentPaginator docPaginator = fdSeq.DocumentPaginator;

                for (int i = 0; i < docPaginator.PageCount; i++)
                {

                    Visual vis = docPaginator.GetPage(i).Visual;

                    ContentPanel ccp = new ContentPanel(vis);
                    ccp.Width = iWidth;
                    ccp.Height = iHeight;

                    // The sizes are stored inside the loop, so a document with no pages leaves the
                    // previous zoom size in place.
                    CurrentWidth = iWidth;

                    CurrentHeight = iHeight;
                  
                    
                    this.itemsControl.Items.Add(CreateStackPanel(ccp));
                }
            }
        }

        /// <summary>
        /// 改变笔颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StrokeColorChange(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            ToggleButton colorButton = sender as ToggleButton;
            // The pen color is read from the button's own background brush, so each swatch defines
            // its color in markup.
            Color strokeColor = (colorButton.Background as SolidColorBrush).Color;
            SetupDrawingPen(currentStrokeSize, strokeColor);

            // Button names have the form "ColorN"; dropping the five-letter prefix leaves N, e.g.
            // "Color4" gives "4". The loop then unchecks Color1 to Color9 except N, so the
            // swatches act as one exclusive group.
            string currentColorName = colorButton.Name.Substring(5);

            for (int i = 1; i <= 9; ++i)
            {
                if (currentColorName != i.ToString())
                {
                    ToggleButton tmp = this.ToolbarGrid.FindName("Color" + i) as ToggleButton;
                    tmp.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 根据当前的笔颜色和笔原创安装笔相关属性
        /// </summary>
        /// <param name="strokeSize"></param>
        /// <param name="strokeColor"></param>
        private void SetupDrawingPen(int strokeSize, Color strokeColor)
        {
            this.currentStrokeSize = strokeSize;
            this.currentStrokeColor = strokeColor;
            // The same DrawingAttributes instance is reused and reassigned as the default, so only
            // strokes drawn afterwards take the new color and size.
            inkSurfaceAttributes.Color = strokeColor;
            inkSurfaceAttributes.Height = strokeSize;
            inkSurfaceAttributes.Width = strokeSize;
            inkSurfaceAttributes.FitToCurve = true;
            this.PictureInkCanvas.DefaultDrawingAttributes = inkSurfaceAttributes;
        }

        /// <summary>
        /// 激活笔
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PenChecked(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            this.EraserButton.IsChecked = false;
            this.PenSubTools.Opacity = 1;
            this.PenSubTools.IsEnabled = true;
            // Ink mode plus a true IsWritingMode makes the window's preview mouse handlers return
            // early, leaving mouse input to the canvas.
            this.PictureInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
        }
        private void EraserChecked(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            this.PenButton.IsChecked = false;
            this.PenSubTools.Opacity = 0.3;
            this.PenSubTools.IsEnabled = false;
            PictureInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
            // Erasing by point with a 40 by 40 ellipse removes only the parts of strokes under the
            // eraser, which may split a stroke into pieces that all pass through StrokesChanged.
            PictureInkCanvas.EraserShape = new EllipseStylusShape(40, 40);
        }
        /// <summary>
        /// 改变笔大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeStrokeSize(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            // The button's content text is the stroke size, e.g. content "6" gives a 6-unit pen in
            // the current color; "SizeN" names are then handled like the color swatches.
            int strokeSize = Convert.ToInt32((sender as ToggleButton).Content);
            SetupDrawingPen(strokeSize, currentStrokeColor);
            string currentSizeName = (sender as ToggleButton).Name.Substring(4);
            for (int i = 1; i <= 9; ++i)
            {
                if (currentSizeName != i.ToString())
                {
                    ToggleButton tmp = this.ToolbarGrid.FindName("Size" + i) as ToggleButton;
                    tmp.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseExpandedImage(object sender, RoutedEventArgs e)
        {
            // The converted XPS file is removed before shutdown so it is not left beside the
            // source document.
            deleteXPSFile();
            this.Close();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 平移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btPanning_Click(object sender, RoutedEventArgs e)
        {
            IsWritingMode = false;
            this.PenButton.IsChecked = false;
            this.EraserButton.IsChecked = false;
            this.PenSubTools.Opacity = 0.3;
            this.PenSubTools.IsEnabled = false;
            // With editing mode None the canvas takes no ink, and the cleared flag lets the
            // preview handlers below drag the scroll view.
            PictureInkCanvas.EditingMode = InkCanvasEditingMode.None;
        }

        /// <summary>
        /// 生成book panel
        /// </summary>
        /// <param name="ccp"></param>
        /// <returns></returns>
        private StackPanel CreateStackPanel(ContentPanel ccp)
        {

            StackPanel pageStackPanel = new StackPanel();
            pageStackPanel.Orientation = Orientation.Vertical;
            pageStackPanel.HorizontalAlignment = HorizontalAlignment.Center;
            pageStackPanel.VerticalAlignment = VerticalAlignment.Top;

            StackPanel contentHolder = new StackPanel();
            contentHolder.Orientation = Orientation.Horizontal;
            contentHolder.HorizontalAlignment = HorizontalAlignment.Center;
            contentHolder.VerticalAlignment = VerticalAlignment.Top;
            contentHolder.Children.Add(ccp);

            pageStackPanel.Children.Add(contentHolder);
            Rectangle gap = new Rectangle();
            // The empty 15-unit rectangle is the vertical gap between consecutive pages.
            gap.Height = 15;
            pageStackPanel.Children.Add(gap);
            return pageStackPanel;
        }



        #region pan
        Point scrollStartPoint;
        Point scrollStartOffset;

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // In writing mode the handler returns before calling the base method, leaving the
            // press to the ink canvas.
            if (IsWritingMode)
            {
                return;
            }

            if (ScrollViewer.IsMouseOver)
            {
                scrollStartPoint = e.GetPosition(this);
                scrollStartOffset.X = ScrollViewer.HorizontalOffset;
                scrollStartOffset.Y = ScrollViewer.VerticalOffset;
                // The scroll cursor is shown only when the content is larger than the viewport in
                // at least one direction.
                this.Cursor = (ScrollViewer.ExtentWidth > ScrollViewer.ViewportWidth) ||
                    (ScrollViewer.ExtentHeight > ScrollViewer.ViewportHeight) ?
                    Cursors.ScrollAll : Cursors.Arrow;
                // Capturing the mouse keeps move and up events coming to the window even when the
                // pointer leaves the scroll view mid-drag.
                this.CaptureMouse();
            }
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (IsWritingMode)
            {
                return;
            }

            if (this.IsMouseCaptured)
            {
                Point currentPoint = e.GetPosition(this);
                // Both branches of each ternary reduce to start minus current, so content follows
                // the pointer: start X 100, pointer at 160, gives delta -60, and a horizontal
                // offset of 200 becomes 140.
                Vector delta = new Vector(
                    (currentPoint.X > scrollStartPoint.X) ?
                        -(currentPoint.X - scrollStartPoint.X) :
                        (scrollStartPoint.X - currentPoint.X),
                    (currentPoint.Y > scrollStartPoint.Y) ?
                        -(currentPoint.Y - scrollStartPoint.Y) :
                        (scrollStartPoint.Y - currentPoint.Y));
                ScrollViewer.ScrollToHorizontalOffset(
                    scrollStartOffset.X + delta.X);
                ScrollViewer.ScrollToVerticalOffset(
                    scrollStartOffset.Y + delta.Y);
            }
            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsWritingMode)
            {
                return;
            }

            if (this.IsMouseCaptured)
            {
                this.Cursor = Cursors.Arrow;
                // Releasing capture ends the drag; later moves no longer scroll because
                // IsMouseCaptured is then false.
                this.ReleaseMouseCapture();
            }
            base.OnPreviewMouseUp(e);
        }
        #endregion

        #region zoom
        private void fangda_Click(object sender, RoutedEventArgs e)
        {
            // Each click grows every page by 100 in both directions, e.g. 800 by 600 becomes 900
            // by 700, rebuilding all pages from the XPS file.
            ConvertAndDisplay(xpsFilePath, CurrentWidth + 100, CurrentHeight + 100);
        }

        private void suoxiao_Click(object sender, RoutedEventArgs e)
        {
            // Shrinking stops at the starting width: from 900 by 700 one click gives 800 by 600,
            // and a further click does nothing.
            if (CurrentWidth - 100 < 800)
            {
                return;
            }

            ConvertAndDisplay(xpsFilePath, CurrentWidth - 100, CurrentHeight - 100);
        }
        #endregion

        #region ctrl z -> Undo 
        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            this.Undo(sender, e);
        }

        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            this.Redo(sender, e);
        }

        void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            StrokeCollection addedStrokes = new StrokeCollection(e.Added);
            StrokeCollection removedStrokes = new StrokeCollection(e.Removed);

            CommandItem cmdItem = new StrokesAddedOrRemovedCI(_cmdStack, this.PictureInkCanvas.EditingMode,
                                                            addedStrokes, removedStrokes, _editingOperationCount);
            // Each change is recorded with the current editing mode and gesture number, including
            // removals made by the eraser or by Empty_Click.
            _cmdStack.Enqueue(cmdItem);
        }

        private static void OnExecutedCommands(object sender, ExecutedRoutedEventArgs e)
        {
            // The bindings are registered on this window, so sender is the MainWindow whose stack
            // is used.
            MainWindow mw = (MainWindow)sender;
            if (e.Command == ApplicationCommands.Undo)
            {
                mw.Undo(sender, e);
            }
            else if (e.Command == ApplicationCommands.Redo)
            {
                mw.Redo(sender, e);
            }
        }

        private static void OnCanExecutedCommands(object sender, CanExecuteRoutedEventArgs e)
        {
            MainWindow mw = (MainWindow)sender;
            // Commands other than Undo and Redo stay enabled; those two follow whether the stack
            // has an entry to undo or redo.
            e.CanExecute = true;
            if (e.Command == ApplicationCommands.Undo)
            {
                e.CanExecute = mw._cmdStack.CanUndo;
            }
            else if (e.Command == ApplicationCommands.Redo)
            {
                e.CanExecute = mw._cmdStack.CanRedo;
            }
        }

        private void Undo(object sender, RoutedEventArgs e)
        {
            _cmdStack.Undo();
        }

        private void Redo(object sender, RoutedEventArgs e)
        {
            _cmdStack.Redo();
        }

        private void PictureInkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.IsWritingMode)
            {
                // Counting only in writing mode means clicks made while panning never start a new
                // gesture number.
                _editingOperationCount++;
            }
        }
        #endregion

        #region savedata

        void InkSave_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(xpsFilePath))
            {
                // Colons from the time string are replaced with underscores because Windows file
                // names cannot contain them.
                string fileNamePath = DateTime.Now.ToLongTimeString();

                fileNamePath = fileNamePath.Replace(":", "_");

                string dirPath = DateTime.Now.ToLongDateString();

                PleaseWait pw = new PleaseWait();
                pw.Owner = this;
                pw.Show();

                //save picture
                inkSave(@"C:\daltaTiaConfig\Snapshots\" + dirPath + "\\ink" + fileNamePath + ".bmp", 2);

                pw.Close();
            }
        }

        private void inkSave(string _FileName, int _iFilter)
        {
            try
            {
                // The date folder made at start is for the start's date; a save after midnight
                // needs a new one.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_FileName));

                using (FileStream fs = new FileStream(_FileName, FileMode.Create, FileAccess.Write))
                {

                    // Filter 1 writes the strokes in the ink serialized format that
                    // StrokeCollection.Save produces; any other value, such as the 2 passed by
                    // InkSave_Click, writes a BMP image.
                    if (_iFilter == 1) //写入笔迹
                    {
                        this.PictureInkCanvas.Strokes.Save(fs);
                        fs.Close();
                    }
                    else
                    {
                        //root area,contains the pictures and ink
                        RenderTargetBitmap bmp = new RenderTargetBitmap((int)this.ScrollViewer.ActualWidth,
                                                  (int)this.itemsControl.ActualHeight, 0, 0, PixelFormats.Default);

                        //render the ink strokes onto the bitmap
                        bmp.Render(this.PictureInkCanvas);

                        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bmp));
                        encoder.Save(fs);
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from creating the folder to encoding, is reported in a message box
                // instead of ending the app.
                MessageBox.Show(this, "The ink was not saved: " + ex.Message);
            }
        }
        #endregion

        private void Empty_Click(object sender, RoutedEventArgs e)
        {
            // Clearing raises StrokesChanged with every stroke removed, so the clear is recorded
            // on the undo stack and can be undone.
            this.PictureInkCanvas.Strokes.Clear();
        }
    }
}
