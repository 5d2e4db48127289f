/*
 * Plain data holder that describes a keyboard by id, name and model. Each value is a string that
 * stays null until it is set.
 */
namespace Module.Utility.Util
{
    using System.Runtime.CompilerServices;
    public class NKeyboard
    {
        private string id;

        private string name;

        private string model;

        /// <summary>
        /// The parameterless constructor leaves all three fields null, and callers fill them
        /// through the property setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NKeyboard()
        {
        }

        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        public string Id
        {
            // The getters and setters store and return values unchanged, with no validation, so
            // null and empty strings pass through as given.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.id; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.name; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.name = value; }
        }

        /// <summary>
        /// Gets or sets Model.
        /// </summary>
        public string Model
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.model; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.model = value; }
        }
    }
}
