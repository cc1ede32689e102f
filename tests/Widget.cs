/*
 * Maps a versioned widget, its parts and each part's maker. Widget and WidgetPart each build a
 * LazyLoaderHelper over themselves in their constructors. Their collection and reference getters
 * pass it the backing field's name and the owning object before returning that field. Every other
 * member is a plain virtual auto-property.
 */
using System.Collections.Generic;

using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The tests' mapped class (Widget.hbm.xml): versioned, lockable, with a lazy collection of
    /// parts that LazyLoaderHelper loads; a part's maker is a lazy reference (a proxy).
    /// </summary>
    public class Widget : LockableLazyPersistentObject
    {
        private LazyLoaderHelper _lazyLoader;
        private IList<WidgetPart> _parts = new List<WidgetPart>();

        public Widget()
        {
            _lazyLoader = new LazyLoaderHelper(this);
        }

        public virtual int Id { get; set; }
        public virtual int Version { get; set; }
        public virtual string Name { get; set; }
        public virtual int? Amount { get; set; }

        public virtual IList<WidgetPart> Parts
        {
            get
            {
                // The field is named by a string that the compiler does not check against _parts,
                // so the string has to change together with the field.
                _lazyLoader.LoadCollection("_parts", this);
                return _parts;
            }
            set { _parts = value; }
        }
    }

    public class WidgetPart : LazyPersistentObject
    {
        private LazyLoaderHelper _lazyLoader;
        private WidgetMaker _maker;

        public WidgetPart()
        {
            _lazyLoader = new LazyLoaderHelper(this);
        }

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual Widget Widget { get; set; }

        public virtual WidgetMaker Maker
        {
            get
            {
                _lazyLoader.LoadObject("_maker", this);
                return _maker;
            }
            set { _maker = value; }
        }
    }

    public class WidgetMaker
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
    }
}
