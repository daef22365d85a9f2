/*
 * Base for page models: Title and IsLoading notify through SetProperty, and InitializeAsync
 * receives the navigation payload.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MimeTor.PageModels.Base
{
    public class PageModelBase : ExtendedBindableObject
    {
        private String _title;
        public String Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Does nothing by default; overrides such as ServiceAudioViewModel's read the payload.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData = null)
        {
            return Task.CompletedTask;
        }
    }
}
