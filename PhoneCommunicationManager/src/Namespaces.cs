// Namespaces the sources import without using anything from them. A namespace with no types
// exists only inside the compilation that declares it, so a project importing one of these
// compiles this file too.
namespace Common { }
namespace PhoneClientWorkingEntry { }
namespace PhoneCommunicationManager.AdapterUnified { }
namespace PhoneCommunicationManager.Constants { }
namespace PhoneCommunicationManager.OperaPhoneBook { }
namespace PhoneCommunicationManager.OperaConfiguration { }
namespace OsmProfileConfServiceClient { }
