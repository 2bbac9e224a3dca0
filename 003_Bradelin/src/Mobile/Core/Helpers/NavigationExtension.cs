using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.Helpers
{
    public static class NavigationExtension
    {
        /// <summary>
        /// Pops back to the nearest page of pageType below the top. It returns null without
        /// navigating when the stack has one page or fewer, the top already is that type, or no
        /// such page exists.
        /// </summary>
        public static Task<Page> PopToPageAsync(this INavigation navigation, Type pageType)
        {
            if (navigation.NavigationStack == null || navigation.NavigationStack.Count <= 1 || navigation.NavigationStack[navigation.NavigationStack.Count - 1].GetType() == pageType) //if current page is the page we are pointing to, do no perform any navigation
                return Task.FromResult<Page>(null);

            var pagesToRemove = new List<Page>();

            //only running the else block could be a bit faster but have issues when pushing a certain amount of pages on the stack
            if (navigation.NavigationStack.Count == 2) //we only have two pages in the stack - current page and the one we want to pop to (or the root)
            {
                // With two pages, navigation happens only if the root matches.
                if (navigation.NavigationStack[0].GetType() == pageType)
                    return navigation.PopAsync(false);
            }
            else
            {
                //we look into previous pages to see if they are the one we want to pop to
                //we pop those pages on the navigation stack
                //we push the one we want to pop to back on the stack
                //we PopAsync
                for (int i = navigation.NavigationStack.Count; i > 0; i--)
                {
                    // Walks from the top down, collecting every page above the target, top first.
                    if (navigation.NavigationStack[i - 1].GetType() != pageType)
                    {
                        pagesToRemove.Add(navigation.NavigationStack[i - 1]);
                    }
                    else
                    {
                        if (pagesToRemove.Count > 0)
                        {
                            if (pagesToRemove.Count > 1)
                            {
                                // Every collected page except the top is removed, then the top is
                                // popped without animation. Example: for stack [A,B,C,D] and
                                // target B, C is removed and D is popped, leaving B on top.
                                // Android removes by reference; other platforms repeatedly remove
                                // the page just under the top, which is the same set.
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    for (int j = pagesToRemove.Count - 1; j > 0; j--)
                                    {
                                        navigation.RemovePage(pagesToRemove[j]);
                                    }
                                }
                                else
                                {
                                    for (int j = pagesToRemove.Count - 1; j > 0; j--)
                                    {
                                        navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
                                    }
                                }
                            }
                            return navigation.PopAsync(false);
                        }
                    }
                }
            }
            return Task.FromResult<Page>(null);
        }

        /// <summary>
        /// Replaces the top page instead of stacking a new one. When only two pages remain after
        /// the push, the root is kept.
        /// </summary>
        public static async Task TogglePage(this INavigation navigation, Page newPage)
        {
            await navigation.PushAsync(newPage, false);
            if (navigation.NavigationStack.Count > 2)
            {
                var secondtolastPage = navigation.NavigationStack[navigation.NavigationStack.Count - 2];
                navigation.RemovePage(secondtolastPage);
            }

        }

        public static Type GetTopPageType(this INavigation navigation)
        {
            return navigation.NavigationStack.LastOrDefault()?.GetType();
        }

        /// <summary>
        /// An empty stack yields a null type, so passing null returns true only for an empty stack.
        /// </summary>
        public static bool IsTopPageTypeOf(this INavigation navigation, Type type)
        {
            return navigation.NavigationStack.LastOrDefault()?.GetType() == type;
        }
    }
}
