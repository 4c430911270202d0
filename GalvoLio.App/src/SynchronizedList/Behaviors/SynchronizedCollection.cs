using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace SynchronizedList.Behaviors
{
    /// <summary>
    /// Attached behaviour that mirrors a Selector's selection into the collection set through the
    /// Collection attached property, and mirrors changes of that collection back into the
    /// selection.
    /// </summary>
    public sealed class SynchronizedCollection
    {
        //save state so we can attach
        //and detach from the actual control
        private static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached(
            "_State",
            typeof(SynchronizedCollection),
            typeof(SynchronizedCollection),
            new PropertyMetadata(null));


        #region Custom Properties

        //static getter for data that we need
        public static SynchronizedCollection GetState(Selector control)
        {
            return (SynchronizedCollection)control.GetValue(StateProperty);
        }

        //static setter for data that we need
        public static void SetState(Selector control, SynchronizedCollection state)
        {
            control.SetValue(StateProperty, state);
        }


        //static getter for the collection that we are synchronizing
        public static IEnumerable GetCollection(Selector control)
        {
            return (IEnumerable)control.GetValue(CollectionProperty);
        }

        //static setter for the collection that we are synchronizing
        public static void SetCollection(Selector control, IEnumerable collection)
        {
            control.SetValue(CollectionProperty, collection);
        }


        //the collection we are synchronizing with
        public static readonly DependencyProperty CollectionProperty = DependencyProperty.RegisterAttached(
            "Collection",
            typeof(IEnumerable),
            typeof(SynchronizedCollection),
            new PropertyMetadata(null, OnBackingCollectionChanged));

        #endregion

        #region private data

        // the object we are extending
        private Selector _associatedObject;

        //flag to suppress reentrant updates
        private volatile bool _updatingList;

        #endregion

        #region processing

        //private method that attaches to the actual ui object
        private void Attach(Selector control, IEnumerable collection)
        {
            _associatedObject = control;

            // Subscribed once per state object; Detach removes this same handler when the
            // collection is cleared.
            _associatedObject.SelectionChanged += OnSelectionChanged;

            //if there's something in the control
            //update the collection to contain it
            if (collection != null)
            {
                // Passing true copies the control's current selection into the collection, so the
                // collection is overwritten, not read, on first attach.
                SynchronizeBackingStore(true);
            }
        }

        //private method for detaching from the ui control
        private void Detach()
        {
            _associatedObject.SelectionChanged -= OnSelectionChanged;
        }


        //private list for dealing with a multi-selection
        private IList<object> GetSelectedItemsCollection()
        {
            IList<object> output = null;

            //if the object being handled is a multi-selection ListBox
            if (_associatedObject is ListBox && ((ListBox)_associatedObject).SelectionMode != SelectionMode.Single)
            {
                output = ((ListBox)_associatedObject).SelectedItems;
            }
            else if (_associatedObject is ListViewBase)
            {
                var asListViewBase = (ListViewBase)_associatedObject;

                if (asListViewBase.SelectionMode != ListViewSelectionMode.None && asListViewBase.SelectionMode != ListViewSelectionMode.Single)
                {
                    output = asListViewBase.SelectedItems;
                }
            }

            return output;
        }
        #endregion

        #region Event Handlers

        //event handler for when the collection that we are synchronizing with changes
        private static void OnBackingCollectionChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {

            var control = dpo as Selector;

            if (control != null)
            {
                var theState = GetState(control);

                var oldCollection = e.OldValue as IEnumerable;

                // The old collection is unhooked only if a state already exists, since the handler
                // can only have been added through that state.
                if (oldCollection != null && theState != null)
                {
                    var asObservable = oldCollection as INotifyCollectionChanged;

                    if (asObservable != null)
                    {
                        asObservable.CollectionChanged -= theState.OnBackingStoreElementsChanged;
                    }
                }

                var newCollection = e.NewValue as IEnumerable;

                if (newCollection != null)
                {
                    //create the internal state if we need to
                    if (theState == null)
                    {
                        theState = new SynchronizedCollection();
                        theState.Attach(control, newCollection);
                        SetState(control, theState);
                    }
                    
                    var asObservable = newCollection as INotifyCollectionChanged;
                    if (asObservable != null)
                    {
                        asObservable.CollectionChanged += theState.OnBackingStoreElementsChanged;
                    }
                }
                else
                {
                    // The old collection's change handler went above; the state goes with the
                    // selection handler, so a later collection attaches a new one.
                    if (theState != null)
                    {
                        theState.Detach();
                        SetState(control, null);
                    }
                }
            }
        }

        //syncronize the two collections:
        //from the object with the SelectedItems to the object
        //with the ItemsSource, or from the ItemsSource to
        //SelectedItems
        private void SynchronizeBackingStore(bool selectorToCollection)
        {
            //get the collection that is bound to the object
            var backingCollection = GetCollection(_associatedObject);

            if (backingCollection == null)
                return;

            //if an update is already running, skip this one
            if (_updatingList)
                return;

            try
            {
                _updatingList = true;

                //update the selectedItems property if needed
                var selectedItemsCollection = GetSelectedItemsCollection();

                if (selectorToCollection)
                {
                    // Clear and Add are found by reflection, so the bound collection only needs
                    // those methods by name; if either is missing, the call is silently skipped.
                    InvokeMethod(backingCollection, "Clear");

                    if (selectedItemsCollection != null)
                    {
                        foreach (var theObj in selectedItemsCollection)
                        {
                            InvokeMethod(backingCollection, "Add", theObj);
                        }
                    }
                    else
                    {
                        var theObj = _associatedObject.SelectedItem;

                        if (theObj != null)
                        {
                            InvokeMethod(backingCollection, "Add", theObj);
                        }
                    }
                }
                else
                {
                    //special processing when multi-selecting (eg: wp8)
                    if (selectedItemsCollection != null)
                    {
                        selectedItemsCollection.Clear();

                        foreach (var theObj in backingCollection)
                        {
                            selectedItemsCollection.Add(theObj);
                        }

                    }
                    else
                    {
                        // In single-select mode only the first item of the collection is selected,
                        // or nothing when it is empty.
                        _associatedObject.SelectedItem = Enumerable.Cast<object>(backingCollection).FirstOrDefault();
                    }
                }
            }
            finally
            {
                // Reset in finally so an exception from a reflected call or a selection setter
                // does not leave updates blocked for good.
                _updatingList = false;
            }
        }

        //invoke a method on the collection that is the 
        //selectedItems or itemsSource
        private void InvokeMethod(object obj, string methodName, params object[] parms)
        {
            var theMethod = GetDeclaredMethod(obj, methodName);

            if (theMethod != null)
            {
                theMethod.Invoke(obj, parms);
            }
        }

        //helper function that retrieve a method handle from a type (on a collection)
        private MethodInfo GetDeclaredMethod(object target, string methodName)
        {
            var type = target.GetType();

            // Walks up the type hierarchy because GetDeclaredMethod sees only methods declared on
            // that exact type, not inherited ones.
            while (type != typeof(System.Object))
            {
                var info = type.GetTypeInfo();
                // Throws AmbiguousMatchException if a type declares several overloads with this
                // name.
                var method = info.GetDeclaredMethod(methodName);

                if (method != null)
                {
                    return method;
                }
                else
                {
                    type = info.BaseType;
                }
            }

            return null;
        }

        //event handler for when the collection has changed
        private void OnBackingStoreElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //if this is not our collection, unhook ourselves...
            var theCollection = GetCollection(_associatedObject);
            // A collection that is no longer the bound one unsubscribes itself lazily on its next
            // change event.
            if (!object.ReferenceEquals(sender, theCollection))
            {
                var asObservable = sender as INotifyCollectionChanged;

                if (asObservable != null)
                {
                    asObservable.CollectionChanged -= OnBackingStoreElementsChanged;
                }
            }
            else
            {
                //update the list
                SynchronizeBackingStore(false);
            }
        }


        //event handler for when the selectedItems or selectedItem
        //property changes
        private void OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            //update the collection
            SynchronizeBackingStore(true);
        }
        #endregion
    }
}
