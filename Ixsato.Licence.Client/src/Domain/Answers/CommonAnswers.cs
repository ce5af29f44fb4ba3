// The answers below and RequestResult are defined once, in Ixsato.Licence.Common.Licence.
// Their names stand here for the whole of Ixsato.Licence.Client; ConnectionAnswer,
// BorrowSharedLicenceAnswer and the enums, which Ixsato.Licence.Common also has, stay this
// project's own (Domain.Answers, Domain.Enums).
global using CreateAccountAnswer = Ixsato.Licence.Common.Licence.CreateAccountAnswer;
global using DisconnectionAnswer = Ixsato.Licence.Common.Licence.DisconnectionAnswer;
global using LoadLicenceFileAnswer = Ixsato.Licence.Common.Licence.LoadLicenceFileAnswer;
global using ReleaseBorrowedLicenceAnswer = Ixsato.Licence.Common.Licence.ReleaseBorrowedLicenceAnswer;
global using UpdateLicenceAnswer = Ixsato.Licence.Common.Licence.UpdateLicenceAnswer;
global using RefreshAccessibleLicenceTypesAnswer = Ixsato.Licence.Common.Licence.UpdateAccessibleLicenceTypesAnswer;
global using RequestResult = Ixsato.Licence.Common.Licence.RequestResult;
