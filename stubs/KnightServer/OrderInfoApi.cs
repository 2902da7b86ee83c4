using System;
using System.Collections.Generic;

namespace KnightServer
{
    /// <summary>{host}OrderInfo/{method}: online orders (Admin's "../OrderInfo/" calls).</summary>
    public class OrderInfoApi
    {
        readonly Server server;
        Store store { get { return server.Store; } }
        public readonly Dictionary<string, Func<Req, object>> Handlers;

        public OrderInfoApi(Server server)
        {
            this.server = server;
            Handlers = new Dictionary<string, Func<Req, object>>
            {
            };
        }
    }
}
