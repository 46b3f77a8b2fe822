/*
 * Collection of CommonData items whose Name is set from DynamicResource, using each item's
 * MessageId as the key.
 */
using System.Collections.Generic;
using Fenberia.Controls;
using Fenberia.Data.Annotations;
using Fenberia.Data.Models;


namespace Fenberia.Controls.ResourceCollections
{
    public class LanguageResourceCollection : LanguageCollection<CommonData>
    {
        public LanguageResourceCollection() : base()
        {
            this.Initialize();
        }

        public LanguageResourceCollection([NotNull] List<CommonData> list) : base(list)
        {
            this.Initialize();
        }

        public LanguageResourceCollection([NotNull] IEnumerable<CommonData> collection) : base(collection)
        {
            this.Initialize();
        }

        protected override void SetContents(CommonData item)
        {
            // Items with no MessageId keep their existing Name.
            if (string.IsNullOrEmpty(item.MessageId))
                return;

            item.Name = DynamicResource.Instance[item.MessageId];
        }
    }
}
