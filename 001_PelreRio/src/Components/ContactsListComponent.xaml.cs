/*
 * Wraps a contacts list as a reusable view whose three bindable properties forward into the
 * contactsList element built from XAML. Setting Contacts, SelectedContact or
 * ContactSelectedCommand, by code or binding, runs a propertyChanged callback that copies the new
 * value onto the list's ItemsSource, SelectedItem or SelectionChangedCommand. The CLR wrappers
 * return early on equal values, so repeated assignments do nothing.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PelreRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsListComponent : ContentView
    {
        /// <summary>
        /// The callback runs on each actual change, and a null new value is passed on as a null
        /// ItemsSource.
        /// </summary>
        public static readonly BindableProperty ContactsProperty = BindableProperty.Create(nameof(Contacts), typeof(IEnumerable<PelreRioContact>), typeof(ContactsListComponent),
            propertyChanged: (bindable, oldVal, newVal) => { ((ContactsListComponent)bindable).contactsList.ItemsSource = (IEnumerable<PelreRioContact>)newVal; }, defaultBindingMode: BindingMode.OneWay);

        public IEnumerable<PelreRioContact> Contacts
        {
            get => (IEnumerable<PelreRioContact>)GetValue(ContactsProperty);
            set
            {
                // Equals compares the current and new values, so assigning the same reference or
                // an equal value skips both SetValue and OnPropertyChanged.
                if (Equals(Contacts, value)) return;
                SetValue(ContactsProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// TwoWay is the default mode, so a binding to SelectedContact needs no explicit Mode to
        /// write changes back through this property.
        /// </summary>
        public static readonly BindableProperty SelectedContactProperty = BindableProperty.Create(nameof(SelectedContact), typeof(PelreRioContact), typeof(ContactsListComponent),
            propertyChanged: (bindable, oldVal, newVal) => { ((ContactsListComponent)bindable).contactsList.SelectedItem = (PelreRioContact)newVal; }, defaultBindingMode: BindingMode.TwoWay);

        public PelreRioContact SelectedContact
        {
            get => (PelreRioContact)GetValue(SelectedContactProperty);
            set
            {
                if (Equals(SelectedContact, value)) return;
                SetValue(SelectedContactProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ContactSelectedCommandProperty = BindableProperty.Create(nameof(ContactSelectedCommand), typeof(ICommand), typeof(ContactsListComponent),
            propertyChanged: (bindable, oldVal, newVal) => { ((ContactsListComponent)bindable).contactsList.SelectionChangedCommand = (ICommand)newVal; }, defaultBindingMode: BindingMode.OneWay);

        public ICommand ContactSelectedCommand
        {
            get => (ICommand)GetValue(ContactSelectedCommandProperty);
            set
            {
                if (Equals(ContactSelectedCommand, value)) return;
                SetValue(ContactSelectedCommandProperty, value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// InitializeComponent creates contactsList, which every propertyChanged callback above
        /// dereferences.
        /// </summary>
        public ContactsListComponent() { InitializeComponent(); }
    }
}
