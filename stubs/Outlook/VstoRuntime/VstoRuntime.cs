/*
 * Stand-in for the VSTO runtime (Visual Studio Tools for Office) as an Outlook add-in sees it: the add-in
 * base class with its lifecycle (Initialize, InitializeDataBindings, FinishInitialization, OnShutdown, reached
 * by the host through IEntryPoint), the Startup and Shutdown events, host items taken from the host's service
 * provider, and the factory, task pane, ribbon and form region collections the generated add-in code touches.
 * Only the members the add-in calls are here. This host has no document data cache, no ribbons, no task panes
 * and no form regions: those collections stay empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the class the runtime creates when it loads the add-in assembly.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }

    /// <summary>What the host calls on a loaded add-in, in this order, and OnShutdown when it unloads it.</summary>
    public interface IEntryPoint
    {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }
}

namespace Microsoft.Office.Tools
{
    /// <summary>The document data cache of a host item; an Outlook add-in has none (DataHost is null).</summary>
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    /// <summary>The add-in's custom task panes (this host shows none).</summary>
    public sealed class CustomTaskPaneCollection : IDisposable
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>Creates ribbon objects; this host has no ribbon.</summary>
    public class RibbonFactory
    {
    }

    /// <summary>The ribbons of the add-in; with no ribbon, every window shares this one (empty) collection.</summary>
    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
        }

        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase
        {
            return (T)this;
        }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    /// <summary>A form region of an Outlook window.</summary>
    public interface IFormRegion
    {
    }

    /// <summary>A read-only list of form regions.</summary>
    public abstract class FormRegionCollectionBase : ReadOnlyCollection<IFormRegion>
    {
        protected FormRegionCollectionBase(IList<IFormRegion> list) : base(list)
        {
        }
    }

    /// <summary>The runtime's factory handed to the add-in's constructor.</summary>
    public class Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }

        public Ribbon.RibbonFactory GetRibbonFactory()
        {
            return new Ribbon.RibbonFactory();
        }
    }

    /// <summary>Base of an Outlook add-in: the host drives it through IEntryPoint.</summary>
    public abstract class OutlookAddInBase : VisualStudio.Tools.Applications.Runtime.IEntryPoint
    {
        private readonly IServiceProvider serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        protected ICachedDataHost DataHost
        {
            get { return null; }
        }

        /// <summary>Returns the host's object of the given type (here: the Outlook Application), from the service provider.</summary>
        protected T GetHostItem<T>(Type primaryType, string primaryCookie)
        {
            return (T)serviceProvider.GetService(primaryType);
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnStartup()
        {
            var handler = Startup;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnShutdown()
        {
            var handler = Shutdown;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public IList<IFormRegion> GetFormRegions()
        {
            return new List<IFormRegion>();
        }

        /// <summary>Returns the form regions of one window as a collection of the requested type.</summary>
        public object GetFormRegions(object windowContext, Type collectionType)
        {
            return Activator.CreateInstance(collectionType, new object[] { GetFormRegions() });
        }

        void VisualStudio.Tools.Applications.Runtime.IEntryPoint.Initialize()
        {
            Initialize();
        }

        void VisualStudio.Tools.Applications.Runtime.IEntryPoint.InitializeDataBindings()
        {
            InitializeDataBindings();
        }

        void VisualStudio.Tools.Applications.Runtime.IEntryPoint.FinishInitialization()
        {
            FinishInitialization();
        }

        void VisualStudio.Tools.Applications.Runtime.IEntryPoint.OnShutdown()
        {
            OnShutdown();
        }
    }
}
