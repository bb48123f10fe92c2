/*
 * Base for skeleton attachments. It requires a non-null name, which is fixed after construction
 * and returned by ToString.
 */
using System;

namespace Spine {
abstract public class Attachment {
	public Attachment (string name) {
		if (name == null) throw new ArgumentNullException("name", "name cannot be null");
		Name = name;
	}

	public string Name { get; private set; }

	override public string ToString () {
		return Name;
	}
}
}
