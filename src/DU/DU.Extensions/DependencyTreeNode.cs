using System;
using System.Collections.Generic;

namespace Torritix.DU.Extensions
{
    /// <summary>
    /// Links to required and requiring items by Guid; both lists are null until set.
    /// </summary>
    public class DependencyTreeNode
    {
        public List<Guid> Requires { get; set; }
        public List<Guid> RequiredBy { get; set; }
    }
}
