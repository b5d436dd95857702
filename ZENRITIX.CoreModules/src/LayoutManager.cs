/*
 * Holds the per-layout working state: the renderer, settings, selection and an ActionManager that
 * runs layout actions. A static cache keeps one manager per layout Id. GetInstance creates a
 * manager on first use, attaches a render target and loads renderer content. The renderer's Loaded
 * event calls LoadLayout, which loads settings, asks for a redraw and runs LoadLayoutAction while
 * reporting progress. Changes are announced to other components by publishing
 * LayoutSettingChangedEvent with the layout and a property name.
 */
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.Core.Events;
using ZENRITIX.Core.Services; 
using ZENRITIX.Data.EF;
using Milabex.Graphics.DirectX;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Controls;
using Milabex.WPF.Services;
using System;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules;
public class LayoutManager
{
    private bool ascanLockActive = false;
    /// <summary>
    /// The cache is keyed by layout.Id and shared by all callers. GetInstance and UnloadInstance
    /// both lock on this dictionary before reading or changing it.
    /// </summary>
    private static Dictionary<int, LayoutManager> instances = new Dictionary<int, LayoutManager>();

    public Layout Layout { get; private set; }
    public Inspection Inspection { get; private set; }
    public MeasurementUnit MeasurementUnit { get; set; } = MeasurementUnit.Metric;
    public LayoutSettings Settings { get; private set; }
    public LayoutRenderer Renderer { get; private set; }
    public Selection Selection { get; private set; }
    public ActionManager ActionManager { get; private set; }
    public bool IsLoading { get; set; } = false;

    public LayoutManager(Inspection inspection, Layout layout)
    {
            Layout = layout;
            Inspection = inspection;
            // The renderer receives this manager while it is still being built, before Settings,
            // Selection and ActionManager are assigned. The Loaded handler is hooked up
            // immediately afterwards.
            Renderer = new LayoutRenderer(this);
            Renderer.Loaded += LayoutRenderer_Loaded;
            Settings = new LayoutSettings(this);
            Selection = new Selection();
            ActionManager = new ActionManager();

        }

    private void LayoutRenderer_Loaded(object sender, EventArgs e)
    {
            LoadLayout();
    }

    public bool IsReprocessing
    {
        get
        {
            // No local state is kept; the value comes from the registered A-scan viewer service on
            // every read.
            return ServiceManager.GetService<IAScanViewerService>().IsReprocessing;
        }

    }

    public void LoadLayout()
    {
            IWindowManagerService windowManagerService = ServiceManager.GetService<IWindowManagerService>();            
            
            // Settings are loaded, and a "LAYOUT" change is published, before the load action
            // runs.
            Settings.Load();
            ForceDraw();

            try
            {
                windowManagerService.SetWaitProgress(0);
                // The action goes through ActionManager rather than being applied directly,
                // together with the flag shown.
                ActionManager.Execute(new LoadLayoutAction(this, true), false);
                windowManagerService.SetWaitProgress(100);
            }
            catch (Exception ex)
            {
                // A failed load is reported as a warning, not rethrown. The progress is then left
                // wherever it stopped instead of reaching 100.
                windowManagerService.ShowWarning("Unable to load layout : " + ex.Message);
            }

            // This runs whether the load succeeded or failed, so the wait message is always
            // cleared.
            windowManagerService.HideWaitMessage();

            if (Renderer.RenderTarget != null)
            {
                // The renderer is resized to the render target's current size, and only when a
                // target is attached.
                Renderer.Resize(Renderer.RenderTarget.Width, Renderer.RenderTarget.Height);
            }

            windowManagerService.WaitOutputWriteln("Ready...", false);
    }

    public void PublishLayoutPropertyChanged(string propertyName)
    {
            ServiceManager.GetService<IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(Layout, propertyName));
    }

    public void ForceDraw()
    {
            // ForceDraw publishes the same event as PublishLayoutPropertyChanged, with the fixed
            // name "LAYOUT".
            ServiceManager.GetService<IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(Layout, "LAYOUT"));
    }
    /// <summary>
    /// Gets or sets a value indicating whether [a scan lock active].
    /// </summary>
    /// <value><c>true</c> if [a scan lock active]; otherwise, <c>false</c>.</value>
    public bool AScanLockActive
    {
        get
        {
            return ascanLockActive;
        }
        set
        {
            ascanLockActive = value;

            // The event is published on every set, even when the new value equals the old one.
            ServiceManager.GetService<IEventAggregator>().GetEvent<LayoutSettingChangedEvent>().Publish(new LayoutSettingChangedEventArgs(Layout, "AScanLockActive"));            
        }
    }
    public static LayoutManager GetInstance(Inspection inspection, Layout layout)
    {
        lock (instances)
        {
            // A cached manager is returned as it is, and the inspection argument is ignored. For
            // example, two calls with different inspections but the same layout.Id both get the
            // first manager.
            if (instances.ContainsKey(layout.Id))
                return instances[layout.Id];

            LayoutManager layoutManager = new LayoutManager(inspection, layout);
            // Attaching the render target and loading content happen only when a manager is first
            // created, inside the lock.
            layoutManager.Renderer.Attach(new RenderTargetToolkitHost( ToolkitWriteableBitmapHost.GraphicsDeviceService));
            layoutManager.Renderer.LoadContent();

            instances.Add(layout.Id, layoutManager);

            return layoutManager;
        }
    }


    public static void UnloadInstance(LayoutManager layoutManager)
    {
        lock (instances)
        {
            // Only the cache entry is removed. A later GetInstance for the same Id builds and
            // attaches a new manager.
            if (instances.ContainsKey(layoutManager.Layout.Id))
                instances.Remove(layoutManager.Layout.Id);
        }
    }
}
