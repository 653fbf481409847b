/*
 * Declares class rd, which has no fields, properties or methods.
 */
using UnityEngine;

class rd {
	
}
