/*
 * Two orientation values, portrait and landscape, with portrait as default.
 */
using UnityEngine;

public enum SSHOrientation { portrait, landscape };
