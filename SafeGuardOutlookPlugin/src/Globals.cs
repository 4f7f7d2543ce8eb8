/*
 * Holds the add-in's process-wide objects: the AddInMain instance and the Office tools factory,
 * each assignable once, plus ribbon and form region collections built from them on first access.
 * Factory must be set before Ribbons is read, and AddInMain before FormRegions is read. The ribbon
 * and form region collection types add indexers that return the ribbons or regions of one Outlook
 * explorer or inspector window. The missing XML documentation warning is turned off for these
 * types and restored at the end.
 */
#pragma warning disable 1591

namespace SafeGuard.OutlookPlugin {
    using System;
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    internal sealed partial class Globals {
     
        
        /// <summary>
        /// Backing field for Factory; null until it is first set.
        /// </summary>
        private static Microsoft.Office.Tools.Outlook.Factory _factory;

        private static global::SafeGuard.OutlookPlugin.AddInMain _AddInMain;

        /// <summary>
        /// Built on the first read of Ribbons and then reused.
        /// </summary>
        private static ThisRibbonCollection _ThisRibbonCollection;
        
        private static ThisFormRegionCollection _ThisFormRegionCollection;
        
        /// <summary>
        /// The private constructor leaves the static members as the only way in.
        /// </summary>
        private Globals() {
        }
        
        internal static global::SafeGuard.OutlookPlugin.AddInMain AddInMain {
            get {
                return Globals._AddInMain;
            }
            set {
                // Once a non-null value is stored, any further assignment throws
                // NotSupportedException, so the instance cannot be swapped later.
                if ((Globals._AddInMain == null)) {
                    Globals._AddInMain = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        internal static Microsoft.Office.Tools.Outlook.Factory Factory {
            get {
                return Globals._factory;
            }
            set {
                // Same write-once rule as AddInMain.
                if ((Globals._factory == null)) {
                    Globals._factory = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        internal static ThisRibbonCollection Ribbons {
            get {
                if ((Globals._ThisRibbonCollection == null)) {
                    // Takes the ribbon factory from Factory, so reading Ribbons before Factory is
                    // set throws a NullReferenceException.
                    Globals._ThisRibbonCollection = new ThisRibbonCollection(Globals._factory.GetRibbonFactory());
                }
                return Globals._ThisRibbonCollection;
            }
        }

        internal static ThisFormRegionCollection FormRegions {
            get {
                if ((Globals._ThisFormRegionCollection == null)) {
                    // Fetches the form regions from AddInMain, which must already be set.
                    Globals._ThisFormRegionCollection = new ThisFormRegionCollection(global::SafeGuard.OutlookPlugin.Globals.AddInMain.GetFormRegions());
                }
                return Globals._ThisFormRegionCollection;
            }
        }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase {
        
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : 
                base(factory) {
        }
        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector] {
            get {
                // Returns the ribbons that belong to a single inspector window.
                return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector);
            }
        }
        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer] {
            get {
                return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer);
            }
        }
    }
    
    /// <summary>
    ///   Represents the strongly named FormRegionCollection subclass.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase {
    
        public ThisFormRegionCollection(System.Collections.Generic.IList<global::Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list) {
        }
        
        internal WindowFormRegionCollection this[global::Microsoft.Office.Interop.Outlook.Explorer explorer] {
            get {
                // The cast relies on GetFormRegions building the collection with the requested
                // type.
                return ((WindowFormRegionCollection)(global::SafeGuard.OutlookPlugin.Globals.AddInMain.GetFormRegions(explorer, typeof(WindowFormRegionCollection))));
            }
        }
        
        internal WindowFormRegionCollection this[global::Microsoft.Office.Interop.Outlook.Inspector inspector] {
            get {
                return ((WindowFormRegionCollection)(global::SafeGuard.OutlookPlugin.Globals.AddInMain.GetFormRegions(inspector, typeof(WindowFormRegionCollection))));
            }
        }
    }
    
    /// <summary>
    ///   Represents the strongly named FormRegionCollection subclass.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase {
    
        public WindowFormRegionCollection(System.Collections.Generic.IList<global::Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list) {
        }
    }
}

#pragma warning restore 1591
