/*
 * Contract for a page that is told through SyncComplete when a sync finishes.
 */
namespace IxsaNia.Controls;

public interface ISyncablePage
{
    void SyncComplete();
}
