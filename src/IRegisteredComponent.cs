/*
 * Requires implementers to return a System.Type from one parameterless method.
 */
using System;

public interface IRegisteredComponent
{
	Type GetRegisteredComponentBaseClassType();
}
