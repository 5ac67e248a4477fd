using System;

partial class Attachment
{
    bool IPathHolder.IsActive
    {
        get { return this.HasJob; }
    }

    IDataSource IPathHolder.Source
    {
        get { return this.job; }
    }
}
