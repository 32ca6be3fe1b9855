/*
 * A plain data record for one catalog item. Each property reads and writes its own private field
 * directly, with no validation, defaults or change notification. The Program and Theme subclasses
 * reuse this same set of fields unchanged.
 */
namespace Catalog.Model
{
    public class Content
    {
        private string hash;
        public string Hash
        {
            get { return hash; }
            set { hash = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string groop;
        public string Groop
        {
            get { return groop; }
            set { groop = value; }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// The field name uses an underscore while the property name starts in lower case; both
        /// refer to the same flag.
        /// </summary>
        private bool is_system;
        public bool isSystem
        {
            get { return is_system; }
            set { is_system = value; }
        }

        private bool is_free;
        public bool IsFree
        {
            get { return is_free; }
            set { is_free = value; }
        }


        private string path;
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Stored as a free-form string; nothing here parses it or checks its format.
        /// </summary>
        private string resoltion;
        public string Resoltion
        {
            get { return resoltion; }
            set { resoltion = value; }
        }
    }
}
