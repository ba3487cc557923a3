using System;

// Marks a method to run before a screenshot is taken.
[AttributeUsage(AttributeTargets.Method)]
public class PrepareForScreenshotAttribute : Attribute
{
}
