// The project's own IAPOfferActionNameAttribute, absent from the first commit, written from its callers: the name an offer action is known by.
using System;

[AttributeUsage(AttributeTargets.Class)]
public class IAPOfferActionNameAttribute : Attribute
{
	public IAPOfferActionNameAttribute(string name)
	{
		Name = name;
	}

	public string Name { get; private set; }
}
