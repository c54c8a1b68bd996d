/*
 * Gathers multi-document linked-identifier containers in the order they are added and passes a
 * close request back to the engine that created the group.
 */
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
  public class MultiLidContainerGroup : IMultiLidContainerGroup
  {
    private MultiDocumentLidEnginePlugIn _Engine;
    private ArrayList _Containers;

    public MultiLidContainerGroup(MultiDocumentLidEnginePlugIn engine)
    {
      _Engine = engine;
      _Containers = new ArrayList();
    }

    public void Add(IMultiDocumentLinkedIdentifierContainter container)
    {
      _Containers.Add(container);
    }

    public void Close()
    {
      // Without an engine, Close does nothing; the container list itself is never cleared here.
      if (_Engine == null)
        return;

      _Engine.CloseMultiLidContainerGroup();
    }

    public IMultiDocumentLinkedIdentifierContainter[] Containers
    {
      get 
      { 
        // Each read returns a new typed array of the containers, in the order they were added.
        return (IMultiDocumentLinkedIdentifierContainter[])_Containers.ToArray(typeof(IMultiDocumentLinkedIdentifierContainter));
      }
    }

  } // MultiLidContainerGroup
}
