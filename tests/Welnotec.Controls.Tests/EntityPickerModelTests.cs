/*
 * Checks a picker model built from entity type infos and settings, with null as its second
 * argument. With one type, the title turns the type's last name part into spaced words and adds
 * the extension's part in brackets. With several types the title falls back to Pick Entity, and a
 * title in the settings wins over both. The picked value is an entity header's id, and null for a
 * folder item.
 */
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Xunit;

// Mono 6.8 at times crashes (SIGSEGV) when test classes load the client's types on parallel threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welnotec.Controls.Tests
{
    /// <summary>
    /// The picker model names the dialog after the picked type and hands the picked entity's id back.
    /// </summary>
    public class EntityPickerModelTests
    {
        /// <summary>
        /// Settings come first so the types can be passed as params.
        /// </summary>
        private static BaseEntityPickerModel Model(EntityPickerSettings settings, params EntityTypeInfo[] types)
        {
            return new BaseEntityPickerModel(types, null, settings);
        }

        [Fact]
        public void TitleNamesTheOneTypeAndItsExtension()
        {
            var model = Model(new EntityPickerSettings(),
                new EntityTypeInfo { EntityTypeName = "Acme.Orders.PurchaseOrder", ExtensionTypeName = "Acme.Ext.Rush" });

            // Here PurchaseOrder becomes Purchase Order and the extension Acme.Ext.Rush adds
            // [Rush].
            Assert.Equal("Pick Purchase Order[Rush]", model.Title);
        }

        [Fact]
        public void TitleFallsBackToEntityOrUsesTheSettings()
        {
            var several = Model(new EntityPickerSettings(),
                new EntityTypeInfo { EntityTypeName = "Acme.Order" }, new EntityTypeInfo { EntityTypeName = "Acme.Invoice" });
            Assert.Equal("Pick Entity", several.Title);

            var titled = Model(new EntityPickerSettings { Title = "Choose an order" }, new EntityTypeInfo { EntityTypeName = "Acme.Order" });
            Assert.Equal("Choose an order", titled.Title);
        }

        [Fact]
        public void PickedValueIsTheEntityId()
        {
            var model = Model(new EntityPickerSettings(), new EntityTypeInfo { EntityTypeName = "Acme.Order" });
            var header = new EntityHeaderData { Id = "o-1", EntityName = "Order 1" };

            Assert.Equal("o-1", model.GetValueFromPickedItem(new EntityPickerItem("Order 1", header)));
            Assert.Equal("o-1", model.GetEntityIdFromPickerItem(new EntityPickerItem("Order 1", header)));
            // A FolderForTree is not an entity header, so no id comes back.
            Assert.Null(model.GetValueFromPickedItem(new EntityPickerItem("folder", new FolderForTree())));
        }
    }
}
