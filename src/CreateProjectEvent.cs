/*
 * Defines a UnityEvent whose listeners receive one GalleryFile each time it is invoked.
 */
using UnityEngine.Events;

public class CreateProjectEvent : UnityEvent<GalleryFile>{ }
