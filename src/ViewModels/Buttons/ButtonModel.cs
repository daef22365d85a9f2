/*
 * Holds a button's text, visibility, enabled state and command as properties a view can bind to.
 * Each setter routes through the inherited SetProperty.
 */
using MimeTor.PageModels.Base;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MimeTor.ViewModels.Buttons
{
    public class ButtonModel : ExtendedBindableObject
    {
        string _text;
        bool _isVisible;
        bool _isEnabled;
        ICommand _command;

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public ICommand Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }

        /// <summary>
        /// The button is visible and enabled unless the caller says otherwise.
        /// </summary>
        public ButtonModel(string title, ICommand command, bool isVisible = true, bool isEnabled = true)
        {
            Text = title;
            Command = command;
            IsVisible = isVisible;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Wraps the action in a Command whose CanExecute is always true, so IsEnabled is the only
        /// switch for disabling the button.
        /// </summary>
        public ButtonModel(string text, Action action, bool isVisible = true, bool isEnabled = true)
        {
            Text = text;
            Command = new Command(action);
            IsVisible = isVisible;
            IsEnabled = isEnabled;
        }
    }
}
