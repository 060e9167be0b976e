/*
 * Declares three target colours: blue, green and red.
 */
using UnityEngine;

public enum TARGET_COLOUR { BLUE, GREEN, RED }
