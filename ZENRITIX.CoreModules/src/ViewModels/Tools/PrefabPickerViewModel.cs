using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.CoreModules.ViewModels.Dialogs;
using ZENRITIX.Data.Controllers;
using Milabex.WPF.Core;
using Milabex.WPF.Localization;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Markup;

namespace ZENRITIX.CoreModules.ViewModels.Tools
{
    public class PrefabPickerViewModel : ToolItemViewModel
    {
        public PrefabPickerDragHandler PrefabPickerDragHandler { get; private set; }

        public ObservableCollection<Prefab> Prefabs { get; private set; }
        public static ObservableCollection<Prefab> RemainingPrefabs { get; private set; }

        public StatusBarViewModel StatusBar { get; private set; }

        Prefab selectedPrefab = null;
        public Prefab SelectedPrefab
        {
            get
            {
                return this.selectedPrefab;
            }

            set
            {
                Set(() => this.SelectedPrefab, ref this.selectedPrefab, value);
            }
        }

        public static ObservableCollection<Category> Categories { get; private set; }

        public PrefabPickerViewModel()
        {
            ConfigureWindow();
            CreateStatusBar();
            SubscribeEvents();
            Prefabs = new ObservableCollection<Prefab>();
            PrefabPickerDragHandler = new PrefabPickerDragHandler(this);
            Categories = new ObservableCollection<Category>();
            GetPrefabList();
            LoadCategories();
            LoadRemainingPrefabs();
        }

        void ConfigureWindow()
        {
            this.Title = TranslationManager.Instance.Translate("Prefab_picker");
            DefaultDock = Milabex.WPF.Core.DockLocation.Bottom;
			DockGroup = "LEFT_LOWER_TOOLS";
        }

        void CreateStatusBar()
        {
            StatusBar = new StatusBarViewModel();
            StatusBar.StatusText = TranslationManager.Instance.Translate("Ready");
        }

        void SubscribeEvents()
        {
            ServiceManager.GetService<IEventAggregator>().GetEvent<ToolItemActivatedEvent>().Subscribe(OnToolItemActivated);
        }

        void OnToolItemActivated(ToolItemEventArgs obj)
        {
            if ((obj.ViewModel as PrefabPickerViewModel) == this)
            {
                ServiceManager.GetService<IWindowManagerService>().SetStatusBar(StatusBar);
            }
        }

        void GetPrefabList()
        {
            string[] paths = Directory.GetFiles(ServiceManager.GetService<IFileManagerService>().PrefabsPath, string.Format("*.xaml"));
            string[] xaml = new string[paths.Length];
            int count = 0;
            foreach (string path in paths)
            {
                if (!File.Exists(path)) continue;
                Viewbox icon;
                try
                {
                    // read the shape's xaml as text (used later when dragging shapes)
                    using (var stream = new StreamReader(path))
                    {
                        xaml[count] = stream.ReadToEnd();
                    }

                    // parse the XAML into a UIElement tree
                    using (var fileStream = File.OpenRead(path))
                    {
                        icon = (Viewbox)XamlReader.Load(fileStream);
                    }

                    // add the shape's path to the list of shape templates
                    Prefabs.Add(new Prefab(System.IO.Path.GetFileNameWithoutExtension(path), xaml[count], GetIcon(icon)));
                }
                // display an error message if the shape's XAML is invalid
                catch (XamlParseException)
                {
                    Console.WriteLine("Unable to parse XAML for shape '" + path + "'.");
                }
                count++;
            }
        }

        void LoadCategories()
        {
            using(PrefabController controller = new PrefabController())
            {
                foreach(Data.EF.Prefab temp in controller.ListCategories())
                {
                    Categories.Add(new Category(temp.Id, temp.Name, this.Prefabs));
                }
            }
        }

        void LoadRemainingPrefabs()
        {
            RemainingPrefabs = new ObservableCollection<Prefab>();

            using (PrefabController controller = new PrefabController())
            {
                List<Data.EF.Prefab> shapes = controller.ListChildPrefabs();

                foreach (Prefab prefab in Prefabs)
                {
                    if (shapes.FirstOrDefault(x => x.Name == prefab.Name) == null)
                    { 
                        //for whatever reason, adding a prefab object directly from the global list causes the category to be able to remove and add it
                        //but the remaining prefabs list will not show the updated value for inCategory so a new prefab object is required
						RemainingPrefabs.Add(new Prefab(prefab.Name, prefab.XAML, prefab.Icon));
                    }
                }
            }
        }

        double iconSize = 40;
        public double IconSize
        {
            get
            {
                return this.iconSize;
            }
        }

		//gets a thumbnail of a prefab by encoding a png, writing the png data to a memory stream
		//and then using bitmapsource to write that to an imgsource
        public ImageSource GetIcon(Viewbox control)
        {
            using (var temp = new MemoryStream())
            {
                GenerateImage(control, temp);
                temp.Seek(0, SeekOrigin.Begin);
                using (var tempImage = System.Drawing.Image.FromStream(temp))
                {
                    BitmapImage bitmapImg = new BitmapImage();
                    bitmapImg.BeginInit();
                    MemoryStream stream = new MemoryStream();
                    tempImage.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                    stream.Seek(0, SeekOrigin.Begin);
                    bitmapImg.StreamSource = stream;
                    bitmapImg.EndInit();

                    return bitmapImg;
                }
            }
        }

        public void SaveImage(Viewbox control, String path)
        {
            using (var temp = new MemoryStream())
            {
                GenerateImage(control, temp);
                temp.Seek(0, SeekOrigin.Begin);
                System.Drawing.Image.FromStream(temp).Save(path);
            }
        }

        public void GenerateImage(Viewbox control, Stream result)
        {
            var shape = (Canvas)control.Child;
            var paths = (Canvas)shape.Children[0];
            var thickest = 0.0;
            //used to make the existing shape fit in the viewbox after making the shape a lot smaller
            double scale;
            double reverseScale;
            if (shape.Width > shape.Height)
            {
                scale = IconSize / shape.Width;
                reverseScale = shape.Width / IconSize;
            }
            else
            {
                scale = IconSize / shape.Height;
                reverseScale = shape.Height / IconSize;
            }

			//formatting config for paths
            foreach (System.Windows.Shapes.Path path in paths.Children)
            {
                var scaler = new ScaleTransform(scale, scale);
                path.Data.Transform = scaler;
                path.StrokeThickness = path.StrokeThickness / reverseScale;
                if(thickest < path.StrokeThickness)
                {
                    thickest = path.StrokeThickness;
                }
            }
            
            var moveRight = new TranslateTransform(thickest / 2 + 1, thickest / 2 + 1);
            shape.RenderTransform = moveRight;
			
			//adjust height width to account for reverse scale moving the shape easily composed of islands
			//addition relies on assumption that width and height's reverse scaling is the same which it should always be
			//+2 to prevent clipping of the outermost line as it extends beyond the true size because the true size supposedly marks the centre of the line
			//if we want the outside potentially we could use thickest instead of thickest/2
            shape.Width = (shape.Width / reverseScale) + thickest + 2;
            shape.Height = (shape.Height / reverseScale) + thickest + 2;

            var surface = GetDesiredSize(control);
            var box = GetShapeTopLeft(control);
            var arrangeTarget = new System.Windows.Rect(0 - box.X, 0 - box.Y, surface.Width, surface.Height);

            // RenderTargetBitmap is a target for RenderVisual calls.
            double dpiX = 96d;
            double dpiY = 96d;
            var bitmap = new RenderTargetBitmap((int)(surface.Width * dpiX / 96), (int)(surface.Height * dpiY / 96),
                dpiX, dpiY, System.Windows.Media.PixelFormats.Default);
            
            //base value for the bitmap, this is the square from which all else is deducted
            control.Arrange(arrangeTarget);
            //draw a white background the size of the image, always at 0,0
            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new System.Windows.Rect(new System.Windows.Point(), new System.Windows.Size(surface.Width, surface.Height)));
            }
            bitmap.Render(dv);
			
            //render the shape on top of the background
            bitmap.Render(control);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(result);
        }

		//returns the desired size of the control when measured without constraints
        static Size GetDesiredSize(Viewbox control)
        {
            control.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return control.DesiredSize;
        }

		//gets the top left of the paths in the shape to ensure the shape ends up in the center when the image is captured
        static Point GetShapeTopLeft(Viewbox control)
        {
            Point returnValue;
            returnValue = new Point();

            var canvas = ((Canvas)((Canvas)control.Child).Children[0]);
            double smallestX = 0;
            double smallestY = 0;
          
            foreach (System.Windows.Shapes.Path path in canvas.Children)
            {
                //if path.X is less than smallest set smallest as path.X;
                if (path.Data.Bounds.TopLeft.X < smallestX)
                    smallestX = path.Data.Bounds.TopLeft.X;
                //if path.Y is less than smallest set smallest as path.Y;
                if (path.Data.Bounds.TopLeft.Y < smallestY)
                    smallestY = path.Data.Bounds.TopLeft.Y;
            }
			
            
            returnValue.X = smallestX;
            returnValue.Y = smallestY;

            //return smallest point
            return returnValue;
        }
    }
}
