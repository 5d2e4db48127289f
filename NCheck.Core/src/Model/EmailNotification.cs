/*
 * Carries the settings and content of one email: the sender, copy and admin recipient addresses,
 * the subject and body text, and the SMTP server address, port, login, password and SSL flag.
 * Every member is a data member of a data contract in the NCheck.Core.Model namespace, so the
 * whole object is serialized and passed around as one unit. The class only holds values. It has no
 * constructor of its own, no validation and no sending logic, so each string is null and EnableSsl
 * is false until a caller sets them.
 */
namespace NCheck.Core.Model
{
    /// <summary>
    /// Serialized member names come from the property names, and the contract name comes from this
    /// namespace. Renaming a property or changing the namespace therefore changes the contract, and
    /// both ends that exchange this object must change together.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="NCheck.Core.Model")]
    public class EmailNotification
    {
        /// <summary>
        /// The admin address is kept apart from FromAddress and CcAddress. All three are plain
        /// strings that get no format check here.
        /// </summary>
        private string taskAdminEmailAddress;
        private string fromAddress;
        private string ccAddress;
        private string subject;
        private string bodyText;
        private string smtpServerAddress;
        /// <summary>
        /// The port is kept as text, so this class does no number parsing or range check. A value
        /// such as "25" stays a string until the code that opens the connection converts it.
        /// </summary>
        private string smtpServerPort;
        private string smtpServerLoginName;
        private string smtpServerPassword;
        /// <summary>
        /// Defaults to false, so an object whose EnableSsl was never set reads as SSL off.
        /// </summary>
        private bool enableSsl;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TaskAdminEmailAddress
        {
            // Every accessor in this class carries NoInlining, so the JIT compiles each get and
            // set as a real call instead of folding it into the caller. A new property would
            // follow the same pattern to match.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.taskAdminEmailAddress;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.taskAdminEmailAddress = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FromAddress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.fromAddress;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.fromAddress = value;
            }
        }
        
        /// <summary>
        /// Holds one string that is not checked here; null means no caller set it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CcAddress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.ccAddress;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.ccAddress = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Subject
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.subject;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.subject = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BodyText
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.bodyText;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.bodyText = value;
            }
        }
        
        /// <summary>
        /// Together with SmtpServerPort, SmtpServerLoginName, SmtpServerPassword and EnableSsl,
        /// this host forms the connection settings, and this class validates none of them.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SmtpServerAddress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.smtpServerAddress;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.smtpServerAddress = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SmtpServerPort
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.smtpServerPort;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.smtpServerPort = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SmtpServerLoginName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.smtpServerLoginName;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.smtpServerLoginName = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SmtpServerPassword
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                // Returned exactly as stored; this class applies no encoding or transformation to
                // the password.
                return this.smtpServerPassword;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.smtpServerPassword = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableSsl
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.enableSsl;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.enableSsl = value;
            }
        }
    }
}
