/*
 * Serves the assembly's embedded resources (text, Bitmap images and raw byte arrays) through
 * static members of one internal class. All of them read from a single ResourceManager that is
 * built on first use and kept in a static field. Each member gets its resource name at run time by
 * passing its own integer to PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef. It then calls
 * GetString or GetObject with that name and the shared culture field, casting objects to the
 * declared type. Setting Culture changes the culture that every later lookup uses, and no member
 * stores its result, so each read goes back to the manager.
 */
namespace NCheck.Infastructure.Properties {
    
    /// <summary>
    /// DebuggerNonUserCode makes the debugger treat these members as outside user code and step
    /// over them, and the GeneratedCode attribute marks the class as tool output for analyzers. No
    /// instance field exists, so every resource is reached through the static members below.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    internal class Resources {
        
        /// <summary>
        /// Holds the one manager every member reads through. It stays null until the first
        /// ResourceManager read and is never reset, so the base name and assembly chosen at that
        /// first read apply for the rest of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Passed unchanged to every GetString and GetObject call. Its initial value is null, which
        /// makes the manager use the calling thread's current UI culture, so threads with different
        /// UI cultures can receive different localized values from the same member until Culture is
        /// set.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// NoInlining stops the JIT from folding this member, and every other member marked the
        /// same way, into its caller, so each stays a distinct frame in stack traces and profilers.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Resources() {
            // The constructor sets no field and makes only this static call, which therefore runs
            // only when an instance is created. Because every resource member is static, code can
            // read all resources without ever constructing an instance.
            SJPOlvId0yKxJVXgoa.uFXC8DSPy1qZyWrf3g.N2YM3h0z5XbkQ();
        }
        
        /// <summary>
        /// EditorBrowsable Advanced hides this property from default IntelliSense listings. Callers
        /// can still use it to fetch entries by name directly, bypassing the typed members.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // The reference comparison makes creation lazy: no resource set is touched until
                // some member first asks for a value, and later reads skip construction entirely.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The first argument is the base name of the embedded resource set and the
                    // second is the assembly that holds it. Construction succeeds even if no set
                    // with that base name is embedded; the mismatch surfaces as a
                    // MissingManifestResourceException on the first GetString or GetObject call
                    // instead.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("aW7W3takUVjUOI1xGS.DqfJFRTyatypU6uKOF", typeof(Resources).Assembly);
                    // The manager is stored only after it is fully constructed. The null test
                    // above has no lock, so two threads racing on the first read can each build
                    // one. Both use the same base name and assembly, so whichever instance ends up
                    // stored returns the same data.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Each member reads resourceCulture at call time, so setting this redirects all later
        /// lookups at once. For example, after Culture is set to a French culture, an entry with a
        /// French satellite version returns that version, while an entry without one falls back to
        /// the neutral value in the main assembly.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return resourceCulture;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                // The value is not validated. Assigning null restores the default of following the
                // thread's current UI culture.
                resourceCulture = value;
            }
        }

         /// <summary>
         /// GetString returns null rather than throwing when no entry with the resolved name exists
         /// anywhere in the culture fallback chain. Callers of this and every other string member
         /// must therefore handle null. If the entry exists but holds a non-string value, GetString
         /// throws InvalidOperationException instead.
         /// </summary>
         internal static string admin {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // The resource name is not written here: CN9VOhXqef is called with this member's
                // integer on every read, and its return value is the key handed to GetString. Each
                // member in the class uses a different integer, rising from top to bottom, so a
                // member copied without changing its integer would return the same entry as the
                // one it was copied from.
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(1832), resourceCulture);
            }
        }
        
         internal static string bootstrap {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // Reading this property twice calls CN9VOhXqef and GetString twice. Code that
                // needs the text repeatedly can keep the returned string, since a string cannot
                // change once obtained.
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(1846), resourceCulture);
            }
        }
        
        /// <summary>
        /// Unlike the neighbouring properties, this lookup is a method, so callers invoke it with
        /// parentheses. Its body is the same GetString pattern with its own integer, and it has the
        /// same null and wrong-type outcomes.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetBootstrapExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(1868), resourceCulture);
        }
         internal static string bootstrap_timepicker_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(1912), resourceCulture);
            }
        }
        
         /// <summary>
         /// This and bootstrap_timepicker_min are independent lookups with separate integers.
         /// Reading one neither triggers nor depends on a read of the other, beyond the resource
         /// set the shared manager already holds.
         /// </summary>
         internal static string bootstrap_timepicker_minjs {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(1964), resourceCulture);
            }
        }
        
         internal static string bootstrapJs {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2020), resourceCulture);
            }
        }
        
         internal static string buttons_dataTables_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2046), resourceCulture);
            }
        }

         internal static string buttons_flash_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2094), resourceCulture);
            }
        }

         internal static string buttons_html5_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2132), resourceCulture);
            }
        }
        

         internal static string buttons_print_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2170), resourceCulture);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetButtonsExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2208), resourceCulture);
        }

         internal static string dataTables_buttons_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2252), resourceCulture);
            }
        }
        
         /// <summary>
         /// dataTables_select_min and select_dataTables_min, further down, are different members
         /// with different integers. They fetch separate entries despite the similar names.
         /// </summary>
         internal static string dataTables_select_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2300), resourceCulture);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetDataTablesExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2346), resourceCulture);
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetDatepickerExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2370), resourceCulture);
        }
        
         /// <summary>
         /// The caller picks among datepicker_es, datepicker_fr and datepicker_ru by choosing which
         /// member to read. The Culture property does not switch between them; it only selects a
         /// satellite variant of whichever entry is read.
         /// </summary>
         internal static string datepicker_es {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2400), resourceCulture);
            }
        }
        
         internal static string datepicker_fr {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2430), resourceCulture);
            }
        }
        
         internal static string datepicker_ru {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2460), resourceCulture);
            }
        }
        
         /// <summary>
         /// GetObject returns the stored value as object, and the cast turns it into a Bitmap. A
         /// missing entry gives null, which casts to a null Bitmap without error, while an entry of
         /// another type makes the cast throw InvalidCastException.
         /// </summary>
         internal static global::System.Drawing.Bitmap DefaultUserImage {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2490), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         /// <summary>
         /// Binary entries come back as object and are cast to byte[]. As with the bitmap members,
         /// a missing entry passes through the cast as null, and a value of any other type throws
         /// InvalidCastException.
         /// </summary>
         internal static byte[] glyphicons_halflings_regular {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2526), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] GetGlyphiconsFont1() {
            object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2586), resourceCulture);
            return ((byte[])(obj));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] GetGlyphiconsFont2() {
            object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2648), resourceCulture);
            return ((byte[])(obj));
        }
        
         internal static byte[] glyphicons_halflings_regular3 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2710), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
         /// <summary>
         /// Another string lookup. Callers must check for null here as well, since an absent entry
         /// is not reported any other way.
         /// </summary>
         internal static string index {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2772), resourceCulture);
            }
        }
        
         internal static string jquery_bootstrap_datepicker {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2786), resourceCulture);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetJqueryDataTablesExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2844), resourceCulture);
        }

         /// <summary>
         /// The Js and _min suffixes on names like this one change nothing in how the entry is
         /// fetched. Every string member, whatever its name, goes through the same GetString call.
         /// </summary>
         internal static string jquery_dataTables_minJs {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2890), resourceCulture);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetJqueryExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2940), resourceCulture);
        }

         internal static string jquery_i18n_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(2966), resourceCulture);
            }
        }

         internal static string jquery_latest_minJs {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3000), resourceCulture);
            }
        }

         internal static string jquery_leanModal_minJs {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3042), resourceCulture);
            }
        }

         internal static string jquery_ncheck_theme {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3090), resourceCulture);
            }
        }

         /// <summary>
         /// jquery_ui and jquery_ui_min below are separate lookups with separate integers. Neither
         /// member falls back to the other when its own entry is missing; each simply returns null.
         /// </summary>
         internal static string jquery_ui {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3132), resourceCulture);
            }
        }
        
         internal static string jquery_ui_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3154), resourceCulture);
            }
        }
        
         internal static string json2 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3184), resourceCulture);
            }
        }
        
         internal static string jszip_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3198), resourceCulture);
            }
        }
        
         /// <summary>
         /// l10n and localizations are independent members with different integers, so editing the
         /// entry behind one has no effect on what the other returns.
         /// </summary>
         internal static string l10n {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3220), resourceCulture);
            }
        }
        
         internal static string leanmodal_style {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3232), resourceCulture);
            }
        }
        
         internal static string localizations {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3266), resourceCulture);
            }
        }
        
         /// <summary>
         /// Each read calls GetObject again and casts the result. Code that draws this image often
         /// can keep the returned Bitmap rather than re-reading the property on every paint.
         /// </summary>
         internal static global::System.Drawing.Bitmap logo {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3296), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         /// <summary>
         /// Marvel_Bold, Marvel_Regular and Roboto_Light are byte-array entries fetched with
         /// GetObject and cast to byte[]. Code expecting a string from them would need to convert
         /// the bytes itself.
         /// </summary>
         internal static byte[] Marvel_Bold {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3308), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
         internal static byte[] Marvel_Regular {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3334), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
         internal static string pdfmake_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3366), resourceCulture);
            }
        }
        
         internal static byte[] Roboto_Light {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3392), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetSelectExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3420), resourceCulture);
        }
        
         internal static string select_dataTables_min {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3464), resourceCulture);
            }
        }
        
         /// <summary>
         /// The sort_ bitmaps each resolve a distinct name through their own integer. Choosing
         /// which image to show is left entirely to the caller.
         /// </summary>
         internal static global::System.Drawing.Bitmap sort_asc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3510), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap sort_asc_disabled {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3530), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap sort_both {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3568), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap sort_desc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3590), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap GetSortImageExtra() {
            object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3612), resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
        
         internal static string style {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3652), resourceCulture);
            }
        }
        
         /// <summary>
         /// The ui_ bitmaps below use the same GetObject-and-cast pattern. Their names are taken as
         /// they stand; the code never parses or checks anything in them.
         /// </summary>
         internal static global::System.Drawing.Bitmap ui_bg_flat_0_aaaaaa_40x100 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3666), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_bg_flat_75_ffffff_40x100 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3722), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_bg_glass_55_fbf9ee_1x400 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3780), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_bg_glass_65_ffffff_1x400 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3838), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_bg_glass_75_dadada_1x400 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3896), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_bg_glass_75_e6e6e6_1x400 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(3954), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_bg_glass_95_fef1ec_1x400 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4012), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_bg_highlight_soft_75_cccccc_1x100 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4070), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_icons_222222_256x240 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4146), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_icons_2e83ff_256x240 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4196), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_icons_454545_256x240 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4246), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_icons_888888_256x240 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4296), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         internal static global::System.Drawing.Bitmap ui_icons_cd0a0a_256x240 {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                object obj = ResourceManager.GetObject(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4346), resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
         /// <summary>
         /// user and GetUserExtra are separate string entries with separate integers, and neither
         /// falls back to the other when its entry is missing.
         /// </summary>
         internal static string user {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4396), resourceCulture);
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetUserExtra() {
            return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4408), resourceCulture);
        }
        
         /// <summary>
         /// This entry is fetched with GetString, so it must be stored as text. A non-string value
         /// under the resolved name would make this read throw InvalidOperationException rather
         /// than return anything.
         /// </summary>
         internal static string vfs_fonts {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(PEcZlC823RSBllf3NM.FkgvNH9n4mdrUOCB8o.CN9VOhXqef(4426), resourceCulture);
            }
        }
    }
}
