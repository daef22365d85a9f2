/*
 * Maps each page model type to its page type and registers page models and service implementations
 * in one static TinyIoC container, filled once by the static constructor. CreatePageFor turns a
 * page model type into a new page whose BindingContext is the resolved page model, and Resolve
 * hands out registered services. A page model and its page must be registered together through
 * Register, or CreatePageFor fails for it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using TinyIoC;
using MimeTor.Services;

namespace MimeTor.PageModels.Base
{
    // Responsible for wiring ViewModels to Pages, also registers services
    // in the DI container
    public class PageModelLocator
    {
        /// <summary>
        /// Shared by all registrations; a resolved page model's constructor parameters are filled
        /// from the interface registrations below.
        /// </summary>
        private static TinyIoCContainer _container = new TinyIoCContainer();

        // A lookup that's used to map ViewModels to Views
        private static Dictionary<Type, Type> _viewLookup = new Dictionary<Type, Type>();

        /// <summary>
        /// Runs once, before the class is first used; a duplicate page model type makes
        /// Dictionary.Add throw, which fails the type initializer so every later use of the class
        /// throws.
        /// </summary>
        static PageModelLocator()
        {
            // Register PageModels
            Register<EventAnnouncementPageModel, EventAnnouncement>();
            Register<EventDetailPageModel, EventDetail>();
            Register<MainPageModel, MainPage>();
            Register<NotificationsPageModel, Notifications>();
            Register<ProfilePageModel, Profile>();
            Register<ProgressViewModel, ProgressView>();
            Register<RegistrationReceiptPageModel, RegistrationReceipt>();
            Register<SearchPageModel, SearchPage>();
            Register<ServiceAudioViewModel, ServiceAudioView>();
            Register<ServiceLetterPageModel, ServiceLetter>();

            // Register services
            _container.Register<IBlobService, BlobService>();
            _container.Register<IBtEventService, BtEventService>();
            _container.Register<IChurchServiceProvider, ChurchServiceProvider>();
            _container.Register<IDatabaseService, DatabaseService>();
            _container.Register<ILocalNotificationPersistenceService, LocalNotificationPersistenceService>();
            _container.Register<IMessageService, MessageService>();
            _container.Register<INavigationService, NavigationService>();
            _container.Register<INotificationService, NotificationService>();
            _container.Register<IRegistrationService, RegistrationService>();
            _container.Register<ITabernacleAudioService, TabernacleAudioService>();
       }

        public static T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// Creates a page and binds it to its associated PageModel
        /// </summary>
        public static Page CreatePageFor(Type pageModelType)
        {
            // Create the View
            var viewType = _viewLookup[pageModelType];
            // An unregistered page model type has already thrown KeyNotFoundException at the
            // lookup above; the page type needs a public parameterless constructor, since
            // Activator.CreateInstance gets no arguments.
            var page = (Page)Activator.CreateInstance(viewType);

            // Create the ViewModel
            var pageModel = _container.Resolve(pageModelType);

            // Bind them
            page.BindingContext = pageModel;

            return page;
        }

        private static void Register<TPageModel, TPage>()
            where TPageModel : PageModelBase
            where TPage : Page
        {
            _viewLookup.Add(typeof(TPageModel), typeof(TPage));
            // Registering the concrete page model lets the container build it with its
            // dependencies, as SearchPageModel gets INavigationService and IChurchServiceProvider.
            _container.Register<TPageModel>();
        }
    }
}
