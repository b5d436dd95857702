/*
 * Base class for one GPU filter stage: a subclass supplies Process, and this class owns the render
 * target that the stage draws into. The constructor scans the instance's properties for
 * FilterParameterAttribute and builds a FilterControl for each one, and those controls feed the
 * settings UI. A pipeline must call Initialize before anything else, because it stores the
 * pipeline, device and size, builds the render target and loads content. Each run then calls
 * Begin, Process and End, and the next stage reads the result from OutputTexture. Resize rebuilds
 * the target, Serialize and Deserialize wrap the subclass's parameter XML, and setting changes are
 * published as FilterPipelineFilterChangedEvent.
 */
using ActiproSoftware.Shared;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Graphics;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.ViewModels;
using ZENRITIX.Core.VolumeInspector;
using Milabex.WPF.Core;
using Milabex.WPF.Services;
using SharpDX.Direct3D11;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Buffer = SharpDX.Toolkit.Graphics.Buffer;

namespace ZENRITIX.Core.Graphics.Filters
{
    public abstract class Filter : ViewModelBase, IDisposable
    {
        #region Constructors

        /// <summary>
        /// BuildControls runs inside the base constructor, but GetType() already returns the
        /// concrete subclass, so that subclass's attributed properties also get controls.
        /// </summary>
        public Filter()
        {
            // Build the filter controls
            BuildControls();
        }

        #endregion
        #region New

        /// <summary>
        /// FilterPipeline.DeserializeFiltersFromXml calls this on the instance the filter service
        /// returns, to get a fresh filter of the same kind that it can then configure and add.
        /// </summary>
        public abstract Filter New();

        #endregion

        #region Process

        /// <summary>
        /// By the time this runs, Begin has bound this filter's own target and cleared it; the
        /// argument is the previous stage's output or the pipeline's source.
        /// </summary>
        public abstract void Process(RenderTarget2D renderTarget);

        #endregion

        #region RequiresThickness

        /// <summary>
        /// FilterPipeline ORs this across its filters and passes the thickness texture only to
        /// filters that return true.
        /// </summary>
        public virtual bool RequiresThickness
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Stays null until FilterPipeline.SetThickness hands it over, and that happens only when
        /// RequiresThickness is true.
        /// </summary>
        public RenderTarget2D ThicknessTexture
        {
            get;
            private set;
        }
        public void SetThickness(RenderTarget2D thicknessTexture)
        {
            this.ThicknessTexture = thicknessTexture;
        }
        #endregion
        #region FilterPipeline

        public FilterPipeline FilterPipeline
        {
            get;
            private set;
        }

        #endregion
        #region Initialize

        /// <summary>
        /// The device and size must be stored before BuildRenderTarget, which reads them, and the
        /// target exists before LoadContent runs. Storing the pipeline is what lets the remove and
        /// move commands reach it.
        /// </summary>
        internal void Initialize(FilterPipeline filterPipeline, GraphicsDevice graphicsDevice, ContentManager contentManager, int width, int height)
        {
            // Store the filter pipeline, graphics device and size
            this.FilterPipeline = filterPipeline;
            this.graphicsDevice = graphicsDevice;
            this.width = width;
            this.height = height;
            // Build the render target
            BuildRenderTarget();
            // Load any content
            LoadContent(contentManager);
        }

        /// <summary>
        /// A fresh args object is published on every call. DoubleFilterControl.Value passes true
        /// while a value is still changing, and final changes pass false, so subscribers can tell
        /// the two apart.
        /// </summary>
        public void RaiseFilterUpdated(bool isIntermediateEvent)
        {
            var args = new FilterChangedEventArgs(this.FilterPipeline, this, isIntermediateEvent);
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            var evt = eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>();
            evt.Publish(args);
        }

        #endregion
        #region FilterControls

        private ObservableCollection<FilterControl> filterControls = new ObservableCollection<FilterControl>();

        public ObservableCollection<FilterControl> FilterControls
        {
            get
            {
                return filterControls;
            }
        }

        #endregion
        #region ToString

        public override string ToString()
        {
            return this.Name;
        }

        #endregion

        #region Enabled

        /// <summary>
        /// This attribute gives every filter an "Enabled" check box. The default is false, so a
        /// filter built with New is skipped by Process until it is enabled; deserialized filters
        /// are set to true.
        /// </summary>
        [FilterParameter(Name = "Enabled")]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }

            set
            {
                this.enabled = value;
            }
        }

        #endregion

        #region Width

        public int Width
        {
            get
            {
                return this.width;
            }
        }

        #endregion
        #region Height

        public int Height
        {
            get
            {
                return this.height;
            }
        }

        #endregion
        #region GraphicsDevice

        private GraphicsDevice graphicsDevice = null;

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                return this.graphicsDevice;
            }
            set
            {
                this.graphicsDevice = value;
            }
        }

        #endregion
        #region Resize

        /// <summary>
        /// The old target is released first and then rebuilt at the new size. FilterPipeline.Resize
        /// calls this for every filter and for the colorize stage.
        /// </summary>
        public virtual void Resize(int width, int height)
        {
            // Dispose
            this.Dispose();
            // Store the new width and height
            this.width = width;
            this.height = height;
            // Build the render target
            BuildRenderTarget();
        }

        /// <summary>
        /// Both sides are clamped to at least 1. For example, Resize(0, 480) builds a 1x480 target,
        /// so the texture never has a zero dimension.
        /// </summary>
        private void BuildRenderTarget()
        {
            if (this.width < 1)
            {
                this.width = 1;
            }

            if (this.height < 1)
            {
                this.height = 1;
            }

            // The two flags let the same texture be bound as output in Begin and read as shader
            // input by the next stage.
            this.renderTarget = RenderTarget2D.New(this.graphicsDevice, this.width, this.height, GetPixelFormat(),
                TextureFlags.ShaderResource | TextureFlags.RenderTarget);
        }

        /// <summary>
        /// The default is one 32-bit float channel per pixel; subclasses override this to choose
        /// another target format.
        /// </summary>
        protected virtual PixelFormat GetPixelFormat()
        {
            return PixelFormat.R32.Float;
        }

        #endregion
        #region LoadContent

        public virtual void LoadContent(ContentManager contentManager)
        {

        }

        #endregion

        #region Begin

        /// <summary>
        /// The order is bind the target, set a viewport that covers it, then clear it to
        /// transparent black, so pixels that Process does not draw read as zero.
        /// </summary>
        public virtual void Begin()
        {
            // Set the render target
            this.graphicsDevice.SetRenderTargets(this.renderTarget);
            // Set the viewport
            this.graphicsDevice.SetViewports(new SharpDX.ViewportF(0, 0, this.width, this.height));
            // Clear
            this.graphicsDevice.Clear(this.renderTarget, new SharpDX.Color4(0, 0, 0, 0));
        }

        #endregion
        #region End
        public void End()
        {

        }

        #endregion
        #region OutputTexture

        private RenderTarget2D renderTarget = null;

        public RenderTarget2D OutputTexture
        {
            get
            {
                return this.renderTarget;
            }
        }

        #endregion

        #region Dispose
        ~Filter()
        {
            Dispose(false);
        }

        public virtual void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The render target is released only when the flag is true, never from the finalizer.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing && this.renderTarget != null)
            {
                this.renderTarget.Dispose();
            }
        }


        #endregion

        #region BuildControls

        /// <summary>
        /// Each public property that carries FilterParameterAttribute is matched on its full type
        /// name. A double property gets a DoubleFilterControl with the attribute's minimum, maximum
        /// and unit, and a bool property gets a BooleanFilterControl that shows the attribute's
        /// name.
        /// </summary>
        private void BuildControls()
        {
            #region Clear the filter controls

            this.filterControls.Clear();

            #endregion

            #region Build the filter controls

            // Get the properties
            var properties = this.GetType().GetProperties();
            // For each property
            foreach (var propertyInfo in properties)
            {
                #region Get the first FilterParameterAttribute

                FilterParameterAttribute attribute = propertyInfo.GetCustomAttribute(typeof(FilterParameterAttribute)) as FilterParameterAttribute;

                #endregion
                #region Create the control

                if (attribute != null)
                {
                    FilterControl filterControl = null;

                    switch (propertyInfo.PropertyType.ToString())
                    {
                        case "System.Double":
                            filterControl = new Filters.Controls.DoubleFilterControl(this, propertyInfo, attribute.Name, attribute.Minimum, attribute.Maximum, attribute.Unit);
                            break;
                        case "System.Boolean":
                            filterControl = new Filters.Controls.BooleanFilterControl(this, propertyInfo, attribute.Name);
                            break;
                    }

                    this.filterControls.Add(filterControl);
                }

                #endregion
            }

            #endregion
        }

        #endregion

        #region Serialize

        /// <summary>
        /// For example, a filter named Blur with no parameter override gives "&lt;filter
        /// name='Blur'&gt;&lt;parameters /&gt;&lt;/filter&gt;". The pipeline later finds the filter
        /// again by this name attribute.
        /// </summary>
        public string Serialize()
        {
            // Create the builder
            StringBuilder builder = new StringBuilder();
            // Build the XML
            builder.AppendFormat("<filter name='{0}'>", this.Name);
            builder.AppendFormat("{0}", this.SerializeParameters());
            builder.AppendFormat("</filter>");
            // Return the XML
            return builder.ToString();
        }

        protected virtual string SerializeParameters()
        {
            return "<parameters />";
        }

        #endregion

        #region Deserialize

        /// <summary>
        /// Single throws unless exactly one parameters element exists anywhere under the filter
        /// element. The base serializer writes exactly one, so a round trip passes this check.
        /// </summary>
        public void Deserialize(XElement filterElement)
        {
            XElement parametersElement = filterElement.Descendants("parameters").Single();

            this.DeserializeParameters(parametersElement);
        }

        protected virtual void DeserializeParameters(XElement parametersElement)
        {

        }

        #endregion

        #region RaiseValueChangeComplete

        /// <summary>
        /// This publishes the same event as RaiseFilterUpdated(false); FilterControl's
        /// ValueChangeComplete command calls it.
        /// </summary>
        public void RaiseValueChangeComplete()
        {
            var args = new FilterChangedEventArgs(this.FilterPipeline, this, false);
            var eventAggregator = ServiceManager.GetService<IEventAggregator>();
            var evt = eventAggregator.GetEvent<FilterPipelineFilterChangedEvent>();
            evt.Publish(args);
        }

        #endregion

        #region RemoveCommand

        public ICommand RemoveCommand { get; set; }

        /// <summary>
        /// These handlers forward to FilterPipeline, which stays null until Initialize, so they
        /// work only on a filter that has been added to a pipeline.
        /// </summary>
        protected void DoRemove(object param)
        {
            // Remove the filter
            this.FilterPipeline.RemoveFilter(this);
        }

        #endregion

        #region MoveUp

        public ICommand MoveUpCommand { get; set; }

        protected void DoMoveUp(object param)
        {
            // Move the filter up
            this.FilterPipeline.MoveUp(this);
        }

        #endregion
        #region MoveDown

        public ICommand MoveDownCommand { get; set; }

        protected void DoMoveDown(object param)
        {
            // Move the filter down
            this.FilterPipeline.MoveDown(this);
        }

        #endregion

        #region Name

        /// <summary>
        /// By default this is the runtime type name. It is used as the display text, as the XML
        /// name attribute and in FilterPipeline.Process's name check.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return this.GetType().Name;
            }
        }

        #endregion

        #region Variable declarations

        private bool enabled = false;
        private int width = 0;
        private int height = 0;

        #endregion
    }
}
