/*
 * A page part that lists every tag and, when one is clicked, shows the entities carrying that tag,
 * grouped by short type name. The layout's data context is the part itself, so its bindings read
 * Tags and SelectedTag. Tags are loaded only in preview and runtime, fetched on a background
 * thread and assigned on the UI thread. Clicking a tag builds a TagModel from the tagged entities
 * and swaps the tag list for the entity list, and another button swaps back. An action button on
 * an entity fetches that entity's actions and shows them in a context menu anchored to the row's
 * text box or, failing that, to the button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Core.Helpers;

namespace Welnotec.Components.Page.Tagging
{
    public partial class TagBrowser : SilverPart
    {
        private TagModel selectedTag;

        private List<string> tags;

        private bool isAlternate;

        private readonly Brush alternateItemBackground;

        [PropertyHidden]
        public TagModel SelectedTag
        {
            get { return selectedTag; }
            set
            {
                // The comparison is by reference, so assigning the same instance raises no
                // notification.
                if (value == selectedTag) return;
                selectedTag = value;
                OnPropertyChanged("SelectedTag");
            }
        }

        [PropertyHidden]
        public List<string> Tags
        {
            get { return tags; }
            set
            {
                if(value == tags) return;
                tags = value;
                OnPropertyChanged("Tags");
            }
        }

        public TagBrowser()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
            // The brush is null if the resource is not a Brush, and alternate rows then get no
            // background.
            alternateItemBackground = Resources["AlternateItemBackground"] as Brush;
            ComponentName = "Tag Browse";
            Title = ComponentName;
        }

        #region Overrides of SilverPart

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);

            // Only preview and runtime load tags; design and any other state leave the list empty.
            switch (EnvironmentState)
            {
                case SilverEnvironmentState.Design:
                    // Do nothing
                    break;
                case SilverEnvironmentState.Preview:
                case SilverEnvironmentState.Runtime:
                    InitializeChatPart();
                    break;
            }
        }

        #endregion

        private void InitializeChatPart()
        {
            SilverInvoker.SafeExecuteAsync(() =>
                {
                    var tags = SilverServices.TaggingService.GetAllTags(SilverServices.Context);
                    // A new list is assigned on the UI thread, so the reference check in the Tags
                    // setter passes and the notification is raised there.
                    SilverInvoker.SafeExecuteUI(delegate { Tags = new List<string>(tags); });
                });
        }

        private void BtnAction_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;

            // It stays null unless an anchor element exists, and no menu is shown without an
            // anchor.
            var stickTo = null as GlobalRelativePoint;

            // FindName searches the button's name scope, so the menu anchors to the row's text box
            // when one is found.
            var textBox = button.FindName("TaggedObjectTextBox") as TextBox;

            var elementToStick = textBox == null ? button as UIElement : textBox;

            // The button's data context is the tagged entity whose actions are listed.
            var entity = button.DataContext as EntityHeaderData;

            SilverInvoker.SafeExecuteAsync(() =>
                {
                    var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(
                        SilverServices.Context, new EntityActionType[1], entity.TypeName, entity.Id);

                    SilverInvoker.SafeExecuteUI(delegate
                        {
                            if (elementToStick != null)
                            {
                                // The anchor rectangle is measured on the UI thread when the
                                // actions have arrived, not at click time.
                                var gRect = new GlobalRectangle(elementToStick);
                                stickTo = new GlobalRelativePoint(gRect);
                            }

                            var items = 
                                ContextMenuItemsBuilder.BuildActions(actions, entity.TypeName, entity.Id);

                            if (stickTo != null)
                            {
                                var contextMenu = new ContextMenuView(items)
                                    {
                                        HorizontalAlignment = HorizontalAlignment.Right,
                                        VerticalAlignment = VerticalAlignment.Top,
                                        HasTitle = false,
                                        MenuCorners = Corners.UseBottomLeft | Corners.UseTopRight,
                                        Highlighted = true,
                                        Margin = new Thickness(1),
                                        HasIcons = false,
                                        AutoCloseMenu = true,
                                        AutoHideMenu = true,
                                        StickTo = stickTo,
                                    };

                                contextMenu.Show();
                            }
                        });
                });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Tag buttons are bound to plain tag-name strings.
            var tagName = (string)((Button) sender).DataContext;
            var tag = new TagModel
                {
                    Name = tagName,
                    TypeGroups = new List<TagGroupModel>()
                };

            SilverInvoker.SafeExecuteAsync(() =>
                {
                    var hs = new DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient()
                        .GetTaggedEntities(SilverServices.Context, tagName);

                    // Example: tagged entities with short type names A, B, A give two groups, A
                    // holding two entities and B holding one.
                    foreach (var name in hs.Select(h => h.ShortTypeName).Distinct())
                    {
                        var group = new TagGroupModel
                            {
                                TypeName = name,
                                TaggedObjects = hs.Where(h => h.ShortTypeName == name).ToList()
                            };
                        tag.TypeGroups.Add(group);
                    }

                    SilverInvoker.SafeExecuteUI(delegate
                        {
                            // The model is published only after it is fully built, and then the
                            // entity list replaces the tag list.
                            SelectedTag = tag;

                            TagsList.Visibility = Visibility.Collapsed;
                            TaggedObjectsList.Visibility = Visibility.Visible;

                        });
                });
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Returns to the tag list; SelectedTag is kept and is not cleared.
            TagsList.Visibility = Visibility.Visible;
            TaggedObjectsList.Visibility = Visibility.Collapsed;
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // A single flag shared by every row flips on each Loaded event, so every second row to
            // load gets the alternate background; the pattern follows load order.
            if (isAlternate)
            {
                var grid = sender as Grid;
                grid.Background = alternateItemBackground;
            }

            isAlternate = !isAlternate;
        }

        /// <summary>
        /// A plain holder for a tag name and its entities grouped by type, built in Button_Click.
        /// </summary>
        public class TagModel
        {
            string m_name;
            List<TagGroupModel> m_typeGroups;
            public string Name
            {
                get { return m_name; }
                set { m_name = value; }
            }

            public List<TagGroupModel> TypeGroups
            {
                get { return m_typeGroups; }
                set { m_typeGroups = value; }
            }
        }

        /// <summary>
        /// One group per short type name, holding the entity headers of that type that carry the
        /// tag.
        /// </summary>
        public class TagGroupModel
        {
            private string m_typeName;
            private List<EntityHeaderData> m_taggedObjects;

            public string TypeName
            {
                get { return m_typeName; }
                set { m_typeName = value; }
            }

            public List<EntityHeaderData> TaggedObjects
            {
                get { return m_taggedObjects; }
                set { m_taggedObjects = value; }
            }
        }
    }
}
