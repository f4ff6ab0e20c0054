/// <summary>
/// Holds the per-source callbacks a DownloadRequest invokes; the constructor fills all five with
/// no-ops (the success one returning true), so an unset callback is harmless to call.
/// </summary>
public class DownloadRequestCallbackGroup
{
	public System.Action<DownloadRequest> _startedDownloadCb;
	public System.Func<DownloadRequest, bool> _successCb;
	public System.Action<DownloadRequest> _assetBundleLoadedCb;
	public System.Action<DownloadRequest> _errorCb;
	public System.Action<int> _statusCb;

	public DownloadRequestCallbackGroup()
	{
		_startedDownloadCb = DummyCallback;
		_successCb = DummyCallbackSuccess;
		_assetBundleLoadedCb = DummyCallback;
		_errorCb = DummyCallback;
		_statusCb = DummyCallback;
	}

	private void DummyCallback(DownloadRequest req)
	{
		return;
	}

	private void DummyCallback(int i)
	{
		return;
	}

	private bool DummyCallbackSuccess(DownloadRequest req)
	{
		return true;
	}
}
