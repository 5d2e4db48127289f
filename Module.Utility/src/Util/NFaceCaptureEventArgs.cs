/*
 * Event argument that pairs a captured face image with a template from the Neurotec libraries.
 * Both are plain read-write properties that stay null until set, and nothing checks that the two
 * belong together.
 */
using System;
using Neurotec.Biometrics;
using Neurotec.Images;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NFaceCaptureEventArgs : EventArgs
    {
        private NImage image;
        public NImage Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return image; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { image = value; }
        }

        private NLTemplate template;
        public NLTemplate Template
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return template; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { template = value; }
        }
    }
}
