/*
 * Runs an ordered list of filters over a source texture, then colourises the result. Filters must
 * enter the list through AddFilter so they are initialized with this pipeline's device, content
 * manager and size, and Resize keeps every stage, including the private colorize stage, at the
 * same size. In Process, each enabled filter reads the previous stage's texture and draws into its
 * own render target, and OutputTexture holds the last result. Adding, removing, reordering and
 * loading filters each publish FilterPipelineChangedEvent. The filter list round-trips through
 * XML, and loading looks filter prototypes up by name through IFilterPipelineService.
 */
using ZENRITIX.Core.Controls;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Graphics;
using ZENRITIX.Core.Graphics.HLSL;
using ZENRITIX.Core.HLSL;
using ZENRITIX.Core.IO;
using ZENRITIX.Core.Services;
using ZENRITIX.Core.VolumeInspector;
using Milabex.WPF.Services;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ZENRITIX.Core.Graphics.Filters
{
    public class FilterPipeline
    {
        private GraphicsDevice graphicsDevice;
        private ContentManager contentManager;
        private int width;
        private int height;

        #region Constructors

        /// <summary>
        /// The colorize stage is initialized here, so it has a render target before the first
        /// Process call, even when the filter list is empty.
        /// </summary>
        public FilterPipeline(GraphicsDevice graphicsDevice, ContentManager contentManager, int width, int height)
        {
            // Store
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;
            this.width = width;
            this.height = height;
            // Build the filter list
            this.Filters = new List<Filter>();
            // Create the colorize filter
            this.colorizeFilter = new ColorizeFilter();
            this.colorizeFilter.Initialize(this, this.graphicsDevice, this.contentManager, this.width, this.height);
        }

        #endregion

        #region RequiresThickness

        public bool RequiresThickness
        {
            get
            {
                foreach (var filter in this.Filters)
                {
                    if (filter.RequiresThickness)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only filters that ask for the thickness texture receive it; the other filters keep a
        /// null ThicknessTexture.
        /// </summary>
        public void SetThickness(RenderTarget2D thicknessTexture)
        {
            foreach (var filter in this.Filters)
            {
                if (filter.RequiresThickness)
                {
                    filter.SetThickness(thicknessTexture);
                }
            }
        }

        #endregion
        #region ColorizeFilter

        private ColorizeFilter colorizeFilter;

        public ColorizeFilter ColorizeFilter
        {
            get
            {
                return colorizeFilter;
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

        #region GradientData

        /// <summary>
        /// This forwards to the colorize stage, so a gradient set here changes the final colour
        /// mapping without touching the list.
        /// </summary>
        public GradientData GradientData
        {
            get
            {
                return this.colorizeFilter.GradientData;
            }

            set
            {
                this.colorizeFilter.GradientData = value;
            }
        }

        #endregion

        #region Resize

        /// <summary>
        /// The new size is stored first, so filters added later through AddFilter are built at the
        /// current size. Each filter then disposes and rebuilds its target.
        /// </summary>
        public void Resize(int width, int height)
        {
            // Store
            this.width = width;
            this.height = height;

            // Loop through each filter
            foreach (var filter in this.Filters)
            {
                filter.Resize(this.width, this.height);
            }

            // Resize the colorize filter
            this.colorizeFilter.Resize(this.width, this.height);
        }

        #endregion

        #region PublishFilterPipelineChangedEvent

        private void PublishFilterPipelineChangedEvent()
        {
            // Get the event aggregator
            IEventAggregator eventAggregator = ServiceManager.GetService<IEventAggregator>();
            // Get the event
            FilterPipelineChangedEvent evt = eventAggregator.GetEvent<FilterPipelineChangedEvent>();
            // Publish the event
            evt.Publish(new FilterPipelineEventArgs(this));
        }

        #endregion
        #region AddFilter

        /// <summary>
        /// Initialize runs before the filter joins the list, so Process never meets a filter
        /// without a render target.
        /// </summary>
        public void AddFilter(Filter filter)
        {
            // Initialize the filter
            filter.Initialize(this, graphicsDevice, contentManager, this.width, this.height);
            // Add the filter
            this.Filters.Add(filter);
            // Publish
            this.PublishFilterPipelineChangedEvent();
        }

        #endregion
        #region Remove

        public void RemoveFilter(Filter filter)
        {
            // Remove the filter
            this.Filters.Remove(filter);
            // Dispose
            filter.Dispose();
            // Publish
            this.PublishFilterPipelineChangedEvent();
        }

        #endregion
        #region MoveUp

        /// <summary>
        /// Example: with the list [A, B, C], MoveUp(C) finds index 2, removes C to give [A, B], and
        /// inserts at 1 to give [A, C, B]. The first filter fails the index &gt; 0 guard, so
        /// nothing changes and no event is published.
        /// </summary>
        public void MoveUp(Filter filter)
        {
            // Get the filter index
            int index = this.Filters.IndexOf(filter);
            // If we can shift it up
            if (index > 0)
            {
                // Remove the filter
                this.Filters.RemoveAt(index);
                // Insert at one lower index
                this.Filters.Insert(index - 1, filter);
                // Publish
                this.PublishFilterPipelineChangedEvent();
            }
        }

        #endregion
        #region MoveDown

        /// <summary>
        /// Example: with [A, B, C], MoveDown(A) finds index 0, and since 0 &lt; 2 it gives [B, A,
        /// C]. The last filter, at index 2, fails the guard.
        /// </summary>
        public void MoveDown(Filter filter)
        {
            // Get the filter index
            int index = this.Filters.IndexOf(filter);
            // If we can shift it down
            if (index < (this.Filters.Count - 1))
            {
                // Remove the filter
                this.Filters.RemoveAt(index);
                // Insert at one higher index
                this.Filters.Insert(index + 1, filter);
                // Publish
                this.PublishFilterPipelineChangedEvent();
            }
        }

        #endregion
        #region Filters

        /// <value>The filters.</value>
        public List<Filter> Filters
        {
            get;
            private set;
        }

        #endregion

        #region Process

        /// <summary>
        /// outputTexture starts as the source, so when no stage runs, OutputTexture is the source
        /// texture itself. Example: with A enabled, B disabled and C enabled, the data flows
        /// source, A, C, then colorize.
        /// </summary>
        public void Process(RenderTarget2D source, bool skipColorize)
        {
            // Set the source
            this.outputTexture = source;

            // For each filter
            foreach (var filter in this.Filters)
            {
                // If we are skipping colorize, and this is the thickness, don't do anything
                if (!skipColorize || (!filter.Name.Equals("Enhance Discontinuity")))
                {
                    if (filter.Enabled)
                    {
                        // Begin binds and clears the filter's own target, so writes go there while
                        // this.outputTexture, the input, is only read.
                        filter.Begin();
                        filter.Process(this.outputTexture);
                        filter.End();

                        // The result is now the output of the filter
                        this.outputTexture = filter.OutputTexture;
                    }
                }
            }

            // If we are not skipping colorize
            if (!skipColorize)
            {
                this.colorizeFilter.Begin();
                this.colorizeFilter.Process(this.outputTexture);
                this.colorizeFilter.End();

                this.outputTexture = this.colorizeFilter.OutputTexture;
            }
        }

        #endregion
        #region OutputTexture

        private RenderTarget2D outputTexture = null;

        public RenderTarget2D OutputTexture
        {
            get
            {
                return this.outputTexture;
            }
        }

        #endregion

        #region SerializeFiltersToXml

        /// <summary>
        /// The output is a filters root holding each filter's own XML in list order, which is the
        /// same order Process uses.
        /// </summary>
        public String SerializeFiltersToXml()
        {
            // Create a string builder
            StringBuilder builder = new StringBuilder();

            // Build the base filters element
            builder.Append("<filters>");
            // Serialize each filter
            if (this.Filters != null)
            {
                foreach (var filter in this.Filters)
                {
                    builder.Append(filter.Serialize());
                }
                
            }
            // Close the base filters element
            builder.Append("</filters>");
            // Return the string
            return builder.ToString();
        }

        #endregion

        #region DeserializeFiltersFromXml

        /// <summary>
        /// The list is cleared before parsing. Unknown filter names are skipped, and each loaded
        /// filter is set to enabled before its parameters are read. Any exception, such as bad XML,
        /// a missing name attribute, or a parameters count other than one, shows a warning; filters
        /// added before the failure stay in the list.
        /// </summary>
        public void DeserializeFiltersFromXml(String xml)
        {
            // Dispose and clear the filters
            foreach (var oldFilter in this.Filters)
            {
                oldFilter.Dispose();
            }
            this.Filters.Clear();

            try
            {
                // Load the xml as an XDocument
                XDocument document = XDocument.Parse(xml);
                // Get the root element
                var root = document.Root;

                // For each filter
                foreach (var filterElement in document.Root.Descendants("filter"))
                {
                    // Create the filter and deserialize
                    String filterName = filterElement.Attribute("name").Value;

                    Filter filterInformation = ServiceManager.GetService<IFilterPipelineService>().FindFilter(filterName);
                    if (filterInformation != null)
                    {
                        // Create the filter
                        Filter filter = filterInformation.New();
                        // Enable
                        filter.Enabled = true;
                        // Deserialize
                        filter.Deserialize(filterElement);
                        // Add
                        this.AddFilter(filter);
                    }
                }

                // Publish
                this.PublishFilterPipelineChangedEvent();
            }
            catch (Exception)
            {
                ServiceManager.GetService<IWindowManagerService>().ShowWarning("Unable to deserialize filters");
            }
        }

        #endregion
    }
}
