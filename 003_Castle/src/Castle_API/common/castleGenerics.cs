/*
 * Declares interfaces for a settable UID with GUID generation, and a settable name.
 */
namespace Castle {
public interface iGloballyUniqueID {
    string UID { get; set; }
    void generateGUID();
}

public interface iNamed {
    string Name { get; set; }
}

}
