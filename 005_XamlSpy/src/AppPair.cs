using FirstFloor.XamlSpy;

internal sealed class AppPair
{
  private _App firstApp;
  private string firstName;
  private _App secondApp;
  private string secondName;

  public _App FirstApp() => this.firstApp;

  public void FirstApp(_App e) => this.firstApp = e;

  public string FirstName() => this.firstName;

  public void FirstName(string e) => this.firstName = e;

  public _App SecondApp() => this.secondApp;

  public void SecondApp(_App e) => this.secondApp = e;

  public string SecondName() => this.secondName;

  public void SecondName(string e) => this.secondName = e;
}
