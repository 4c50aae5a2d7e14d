// Stands in for SharpDX.DirectWrite.WordWrapping (SharpDX). The text of a layout here stays on one line.
namespace SharpDX.DirectWrite
{
    public enum WordWrapping
    {
        NoWrap = 1,
    }
}
