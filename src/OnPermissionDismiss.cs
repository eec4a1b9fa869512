// What the permission explanation panel runs when the player accepts it.
public delegate void OnPermissionDismiss ();
