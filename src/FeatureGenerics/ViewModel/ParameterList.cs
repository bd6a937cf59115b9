/*
 * Extends List<T> so that adding, removing, clearing or replacing elements raises a
 * CollectionChanged event, as does any element's ParameterChanged. These members hide the base
 * ones with new, so calls made through a List<T> reference skip the subscriptions and events.
 */
namespace FeatureGenerics.ViewModel
{
  using System;
  using System.Collections.Generic;

  public class ParameterList<T> : List<T>
      where T : Parameter
  {
    public event EventHandler CollectionChanged;

    public new T this[int index]
    {
      get
      {
        return base[index];
      }

      set
      {
        // The old element is unsubscribed before it is replaced, so it no longer raises this
        // list's event.
        base[index].ParameterChanged -= this.Invoke_collectionChanged;
        base[index] = value;
        base[index].ParameterChanged += this.Invoke_collectionChanged;
        this.Invoke_collectionChanged();
      }
    }

    public ParameterList()
      : base()
    {
    }

    public ParameterList(IEnumerable<T> list)
      : base()
    {
      foreach (var parameter in list)
      {
        this.Add(parameter);
      }
    }

    public new void Add(T item)
    {
      item.ParameterChanged += this.Invoke_collectionChanged;
      base.Add(item);
      this.Invoke_collectionChanged();
    }

    public new void Remove(T item)
    {
      // Only an item the list contains is detached and reported; removing an absent item does
      // nothing.
      if (this.Contains(item))
      {
        item.ParameterChanged -= this.Invoke_collectionChanged;
        base.Remove(item);
        this.Invoke_collectionChanged();
      }
    }

    public new void Clear()
    {
      base.Clear();
      this.Invoke_collectionChanged();
    }

    private void Invoke_collectionChanged(object sender, EventArgs e)
    {
      this.Invoke_collectionChanged();
    }

    private void Invoke_collectionChanged()
    {
      // Copy to a temporary variable to be thread-safe.
      EventHandler tempEventHandler = this.CollectionChanged;
      // With no subscribers nothing is raised.
      if (tempEventHandler == null)
      {
        return;
      }

      tempEventHandler(this, new EventArgs());
    }
  }
}
