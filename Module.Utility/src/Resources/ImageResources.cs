namespace Module.Utility.Resources
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), DebuggerNonUserCode]
    public class ImageResources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal ImageResources()
        {
            ModuleInitializer.Initialize();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("Module.Utility.Resources.ImageResources", typeof(ImageResources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get => 
                resourceCulture;
            set => 
                resourceCulture = value;
        }

        public static Bitmap about => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(8990), resourceCulture);
        public static Bitmap add => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9004), resourceCulture);
        public static Bitmap adda => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9014), resourceCulture);
        public static Bitmap admin_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9026), resourceCulture);
        public static Bitmap Alert => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9046), resourceCulture);
        public static Icon appIcon => (Icon) ResourceManager.GetObject(StringDecoder.Decode(9060), resourceCulture);
        public static Icon appIcon1 => (Icon) ResourceManager.GetObject(StringDecoder.Decode(9078), resourceCulture);
        public static Icon appIcon16 => (Icon) ResourceManager.GetObject(StringDecoder.Decode(9098), resourceCulture);
        public static Icon appIcon161 => (Icon) ResourceManager.GetObject(StringDecoder.Decode(9120), resourceCulture);
        public static Bitmap camera_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9144), resourceCulture);
        public static Bitmap cancel_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9166), resourceCulture);
        public static Bitmap CircleOk => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9188), resourceCulture);
        public static Icon ClientIco => (Icon) ResourceManager.GetObject(StringDecoder.Decode(9208), resourceCulture);
        public static Bitmap clock_history_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9230), resourceCulture);
        public static Bitmap configuration_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9266), resourceCulture);
        public static Bitmap connectionOk_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9302), resourceCulture);
        public static Bitmap connectionWarn_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9336), resourceCulture);
        public static Bitmap CSVExport => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9374), resourceCulture);
        public static Bitmap database_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9396), resourceCulture);
        public static Bitmap database_48_blue => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9422), resourceCulture);
        public static Bitmap DefaultFingerImage => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9458), resourceCulture);
        public static Bitmap DefaultUserImage => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9498), resourceCulture);
        public static Bitmap delete => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9534), resourceCulture);
        public static Bitmap delete_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9550), resourceCulture);
        public static Bitmap deleteRed => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9572), resourceCulture);
        public static Bitmap edit => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9594), resourceCulture);
        public static Bitmap edit_gray => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9606), resourceCulture);
        public static Bitmap ExcelExport => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9628), resourceCulture);
        public static Bitmap exit => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9654), resourceCulture);
        public static Bitmap export => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9666), resourceCulture);
        public static Bitmap find => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9682), resourceCulture);
        public static Bitmap folder_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9694), resourceCulture);
        public static Bitmap Folder_Open_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9716), resourceCulture);
        public static Bitmap fp_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9748), resourceCulture);
        public static Bitmap help_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9762), resourceCulture);
        public static Bitmap help_32_blue => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9780), resourceCulture);
        public static Bitmap import => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9808), resourceCulture);
        public static Bitmap Iris_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9824), resourceCulture);
        public static Bitmap kb_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9842), resourceCulture);
        public static Bitmap Light_Bulb => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9856), resourceCulture);
        public static Bitmap login_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9880), resourceCulture);
        public static Bitmap logout => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9900), resourceCulture);
        public static Bitmap logout_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9916), resourceCulture);
        public static Bitmap mail_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9938), resourceCulture);
        public static Bitmap MediaFirst => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9956), resourceCulture);
        public static Bitmap MediaLast => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(9980), resourceCulture);
        public static Bitmap MediaNext => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10002), resourceCulture);
        public static Bitmap MediaPrevious => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10024), resourceCulture);
        public static Bitmap netwtworkedMode_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10054), resourceCulture);
        public static Bitmap netwtworkedModeError_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10094), resourceCulture);
        public static Bitmap ok_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10144), resourceCulture);
        public static Bitmap orientation => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10158), resourceCulture);
        public static Bitmap PdfExport => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10184), resourceCulture);
        public static Bitmap printPreview_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10206), resourceCulture);
        public static Bitmap qb_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10240), resourceCulture);
        public static Bitmap refresh => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10254), resourceCulture);
        public static Bitmap RfidCard_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10272), resourceCulture);
        public static Icon running => (Icon) ResourceManager.GetObject(StringDecoder.Decode(10298), resourceCulture);
        public static Bitmap running_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10316), resourceCulture);
        public static Icon running1 => (Icon) ResourceManager.GetObject(StringDecoder.Decode(10340), resourceCulture);
        public static Bitmap service_runningIco => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10360), resourceCulture);
        public static Bitmap service_stoppedIco => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10400), resourceCulture);
        public static Bitmap settingsIco => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10440), resourceCulture);
        public static Bitmap SmallAppLogo => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10466), resourceCulture);
        public static Bitmap sort => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10494), resourceCulture);
        public static Bitmap sort_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10506), resourceCulture);
        public static Bitmap Sort_Ascending => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10524), resourceCulture);
        public static Bitmap Sort_Avalable_Ascending => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10556), resourceCulture);
        public static Bitmap Sort_Avalable_Descending => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10606), resourceCulture);
        public static Bitmap Sort_Descending => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10658), resourceCulture);
        public static Bitmap standaloneMode_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10692), resourceCulture);
        public static Icon stopped => (Icon) ResourceManager.GetObject(StringDecoder.Decode(10730), resourceCulture);
        public static Bitmap stopped_48 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10748), resourceCulture);
        public static Icon stopped1 => (Icon) ResourceManager.GetObject(StringDecoder.Decode(10772), resourceCulture);
        public static Bitmap System_Save_icon => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10792), resourceCulture);
        public static Bitmap user_32 => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10828), resourceCulture);
        public static Bitmap User_Modify => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10846), resourceCulture);
        public static Bitmap User_Profile_Neutral => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10872), resourceCulture);
        public static Icon warnning => (Icon) ResourceManager.GetObject(StringDecoder.Decode(10916), resourceCulture);
        public static Icon warnning1 => (Icon) ResourceManager.GetObject(StringDecoder.Decode(10936), resourceCulture);
        public static Bitmap website => (Bitmap) ResourceManager.GetObject(StringDecoder.Decode(10958), resourceCulture);
    }
}
