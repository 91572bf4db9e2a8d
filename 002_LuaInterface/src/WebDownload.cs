/*
 * WebClient that sets a timeout in milliseconds, 60000 unless given, on every request it creates.
 */
using System.Net;

public class WebDownload : WebClient
{
  private int _timeout;

  public int Timeout
  {
    get
    {
        return _timeout;
    }
    set
    {
        _timeout = value;
    }
  }

  public WebDownload()
  {
    _timeout = 60000;
  }

  public WebDownload(int timeout)
  {
    _timeout = timeout;
  }

  protected override WebRequest GetWebRequest(System.Uri address)
  {
    WebRequest webRequest = base.GetWebRequest(address);
    webRequest.Timeout = _timeout;
    return webRequest;
  }
}
