/*
 * Naming container that holds a data variable and states what it expects and which ContainerSource
 * it binds to.
 */
namespace Bet.JellyPot.UI
{
    using System.Web.UI;

    using Bet.AppBase.UI;

    public interface IContainer : IDataContainer, INamingContainer
    {
        string ID { get;}
        Variable ContainerVariable { get; }
        string expect { get; }
        ContainerSource bindTo { get; }
    }
}
