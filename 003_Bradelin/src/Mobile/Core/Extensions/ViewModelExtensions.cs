using Bradelin.Mobile.Core.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Bradelin.Mobile.Core.Extensions
{
	public static class ViewModelExtensions
	{
        /// <summary>
        /// Fires a property changed when an item in the collection is changed, added or removed
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <param name="collection">The collection that contains ViewModelBase items</param>
        /// <param name="handler">A property changed handler from the collection owner</param>
        public static void RegisterPropertyChangedOnItems<TItem>(this ObservableCollection<TItem> collection, 
            PropertyChangedEventHandler handler) 
		{
            // Registering twice adds a second lambda, so later items get the handler twice and
            // each change is reported twice.
            // Items that got the handler: a Reset (Clear) names no old items, so they are detached from this list.
            var attached = new System.Collections.Generic.List<ViewModelBase>();
            collection.CollectionChanged += (sender, args) =>
            {
                switch (args.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        if (args.NewItems != null)
                        {
                            // OfType skips items that are not ViewModelBase, so plain items never
                            // get the handler.
                            foreach (ViewModelBase content in args.NewItems.OfType<ViewModelBase>())
                            {
                                content.PropertyChanged += handler;
                                attached.Add(content);
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        if (args.OldItems != null)
                        {
                            foreach (ViewModelBase content in args.OldItems.OfType<ViewModelBase>())
                            {
                                content.PropertyChanged -= handler;
                                attached.Remove(content);
                            }

                        }
                        break;
                    // Replace acts as a Remove of the old items followed by an Add of the new
                    // ones.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                        if (args.OldItems != null)
                        {
                            foreach (ViewModelBase content in args.OldItems.OfType<ViewModelBase>())
                            {
                                content.PropertyChanged -= handler;
                                attached.Remove(content);
                            }
                        }

                        if (args.NewItems != null)
                        {
                            foreach (ViewModelBase content in args.NewItems.OfType<ViewModelBase>())
                            {
                                content.PropertyChanged += handler;
                                attached.Add(content);
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        if (args.OldItems != null)
                        {
                            foreach (ViewModelBase content in args.OldItems.OfType<ViewModelBase>())
                            {
                                content.PropertyChanged -= handler;
                            }
                        }
                        foreach (ViewModelBase content in attached)
                        {
                            content.PropertyChanged -= handler;
                        }
                        attached.Clear();
                        break;
                    //Move only reorders items, so no handlers change
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        break;
                    // Any action outside the five known values throws.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };
        }
	}
}
