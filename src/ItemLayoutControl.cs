/*
 * Declares two methods, each taking a T value and a GameObject.
 */
using UnityEngine;


public interface ItemLayoutControl<T>
{
    void Initialize(T source, GameObject item);
    void Modify(T source, GameObject item);
}
