namespace SympholightWebApi.Infrastructure {
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Filters;
    using System;
    
    
    /// <summary>
    /// Attribute for actions in controllers that cause the caching to be prevented for the
    /// particular outcome of the action.
    /// This is meant to ensure that user can execute the function each time, regardless of
    /// the previous invocations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class NoCacheAttribute : ActionFilterAttribute {
        
        public NoCacheAttribute() {
        }
        
        /// <summary>
        /// Sets three response headers, with names and values from StringTable, just before the
        /// result executes, then defers to the base filter. Assigning through the indexer replaces
        /// any value already present under the same header name instead of adding a second one.
        /// </summary>
        public override void OnResultExecuting(ResultExecutingContext context) {
            context.HttpContext.Response.Headers[StringTable.Get(2578)] = StringTable.Get(2605);
            context.HttpContext.Response.Headers[StringTable.Get(2664)] = StringTable.Get(2677);
            context.HttpContext.Response.Headers[StringTable.Get(2694)] = StringTable.Get(2709);
            base.OnResultExecuting(context);
        }
    }
}
