// Stand-in for the vendor SDK's biometric samples (Neurotec.Biometrics.NSubject, NFace, NFinger,
// NIris and the attributes the engine finds in them). They hold what the project puts in them
// (images, file names, options) and raise PropertyChanged and CollectionChanged. Their Objects
// stay empty: only the engine's detection and extraction, which this stand-in does not have,
// would fill them.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Neurotec.Images;

namespace Neurotec.Biometrics
{
    public abstract class NBiometric : INotifyPropertyChanged, IDisposable
    {
        private NImage image;

        public event PropertyChangedEventHandler PropertyChanged;

        public NImage Image
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        public bool HasMoreSamples { get; set; }

        /// <summary>A copy of the sample's image, or null when it has none; the caller disposes
        /// it. The flag changes nothing here.</summary>
        public NImage GetImage(bool cache = true)
        {
            return image == null ? null : (NImage)image.Clone();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
        }
    }

    public sealed class NFace : NBiometric
    {
        private readonly ObjectCollection objects = new ObjectCollection();

        public string FileName { get; set; }

        public NBiometricCaptureOptions CaptureOptions { get; set; }

        public ObjectCollection Objects
        {
            get { return objects; }
        }

        public sealed class ObjectCollection : ObservableCollection<NLAttributes>
        {
            public NLAttributes[] ToArray()
            {
                return this.Items.ToArray();
            }
        }
    }

    public sealed class NFinger : NBiometric
    {
        private readonly ObservableCollection<NFAttributes> objects = new ObservableCollection<NFAttributes>();

        public NFPosition Position { get; set; }

        public ObservableCollection<NFAttributes> Objects
        {
            get { return objects; }
        }
    }

    public sealed class NIris : NBiometric
    {
        private readonly ObjectCollection objects = new ObjectCollection();

        public NEPosition Position { get; set; }

        public ObjectCollection Objects
        {
            get { return objects; }
        }

        public sealed class ObjectCollection : ObservableCollection<NEAttributes>
        {
            public NEAttributes[] ToArray()
            {
                return this.Items.ToArray();
            }
        }
    }

    /// <summary>A face found in an image, with its template.</summary>
    public sealed class NLAttributes
    {
        private NLAttributes()
        {
        }

        public NLTemplate Template { get; private set; }
    }

    /// <summary>A fingerprint found in an image, with its record.</summary>
    public sealed class NFAttributes : INotifyPropertyChanged
    {
        private NFAttributes()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public NFRecord Template { get; private set; }
    }

    /// <summary>An iris found in an image, with its record.</summary>
    public sealed class NEAttributes
    {
        private NERecord template;

        private NEAttributes()
        {
        }

        public NERecord GetTemplate(bool cache)
        {
            return template;
        }
    }

    public sealed class NSubject : IDisposable
    {
        private readonly Collection<NFace> faces = new Collection<NFace>();
        private readonly Collection<NFinger> fingers = new Collection<NFinger>();
        private readonly Collection<NIris> irises = new Collection<NIris>();

        public Collection<NFace> Faces
        {
            get { return faces; }
        }

        public Collection<NFinger> Fingers
        {
            get { return fingers; }
        }

        public Collection<NIris> Irises
        {
            get { return irises; }
        }

        /// <summary>The templates found in the subject's samples. Only the engine's extraction,
        /// which this stand-in lacks, puts templates there, so there is none: returns null.</summary>
        public NTemplate GetTemplate()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
