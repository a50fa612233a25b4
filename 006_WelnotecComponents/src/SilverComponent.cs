// [SilverComponent("...")] marks the form components of this part. It is the framework's AutoRegisterFormComponent,
// the type that CreateModule's SilverlightComponentsParser looks for when it lists a module's components.
global using SilverComponent = DecisionsFramework.Design.AutoRegisterFormComponent;
